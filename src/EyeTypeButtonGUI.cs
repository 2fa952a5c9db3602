/*
 * Toggles the saved VR mode from a button and shows the matching sprite, LabelImages[1] when on
 * and LabelImages[0] when off, so the array needs two entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class EyeTypeButtonGUI : MonoBehaviour {

    public Sprite[] LabelImages;

    private Button ButtonScript;

	// Use this for initialization
	void Start ()
    {
        ButtonScript = GetComponent<Button>();

        setLabel();
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void ButtonPush()
    {
        GlobalSettings.SetVRMode(!GlobalSettings.GetVRMode());
        setLabel();
    }

    private void setLabel()
    {
        ButtonScript.image.sprite = LabelImages[GlobalSettings.GetVRMode() ? 1 : 0];
    }
}
