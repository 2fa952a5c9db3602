/*
 * Binds the settings screen's sliders and toggles to the stored settings, writing each change back
 * and refreshing the count labels. Start fits the main-talk slider to the sequence size, resets an
 * out-of-range stored value to its default, attaches listeners and then loads stored values into
 * the controls. ButtonPush returns to the title by way of the BindVoid scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingGUI : MonoBehaviour {

    public GlobalSettings GlobalSettingsData;

    public Slider MainTalkSlider;
    public Slider ExtraSlider;
    public Slider PickSlider;
    public Toggle DebugViewToggle;
    public Toggle VRModeToggle;
    public Text MainTalkText;
    public Text ExtraText;
    public Text PickText;

    // Use this for initialization
    void Start ()
    {

        // The maximum is set before the value so the stored count is not clamped to the slider's
        // earlier range.
        MainTalkSlider.maxValue = GlobalSettingsData.MainTalkSequenceSize;
        if (GlobalSettingsData.GetMainTalkCountMax() > GlobalSettingsData.MainTalkSequenceSize)
        {
            GlobalSettings.SetMainTalkCountMax(GlobalSettingsData.MainTalkCountDefault);
        }

        MainTalkSlider.onValueChanged.AddListener(OnMainTalkChangeed);
        ExtraSlider.onValueChanged.AddListener(OnExtraChangeed);
        PickSlider.onValueChanged.AddListener(OnPickChangeed);
        DebugViewToggle.onValueChanged.AddListener(OnDebguViewChangeed);
        VRModeToggle.onValueChanged.AddListener(OnVRModeChangeed);
		
        // The listeners are already attached, so these assignments fire the change handlers
        // whenever a value differs, writing the same value back and refreshing the labels.
        MainTalkSlider.value = GlobalSettingsData.GetMainTalkCountMax();
        ExtraSlider.value = GlobalSettingsData.GetExtraCountMax();
        PickSlider.value = GlobalSettingsData.GetPickCountMax();
        DebugViewToggle.isOn = GlobalSettings.GetDebugView();
        VRModeToggle.isOn = GlobalSettings.GetVRMode();


        updateLabel();

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OnMainTalkChangeed(float value)
    {
        // The float is truncated; a whole-number slider yields exact counts.
        GlobalSettings.SetMainTalkCountMax((int)value);
        updateLabel();
    }
    public void OnExtraChangeed(float value)
    {
        GlobalSettings.SetExtraCountMax((int)value);
        updateLabel();
    }
    public void OnPickChangeed(float value)
    {
        GlobalSettings.SetPickCountMax((int)value);
        updateLabel();
    }

    public void OnDebguViewChangeed(bool value)
    {
        GlobalSettings.SetDebugView(value);
    }

    public void OnVRModeChangeed(bool value)
    {
        GlobalSettings.SetVRMode(value);
    }

    private void updateLabel()
    {
        MainTalkText.text = "メイン会話の発生回数： " + GlobalSettingsData.GetMainTalkCountMax() + " 回";
        // Extra and pick counts are shown as a range from the stored value to two more, e.g. a
        // stored 3 shows as 3 〜 5.
        ExtraText.text = "つぶやきの発生回数： " + GlobalSettingsData.GetExtraCountMax() + " 〜 " + (GlobalSettingsData.GetExtraCountMax() + 2) + " 回";
        PickText.text = "ほじくりの回数： " + GlobalSettingsData.GetPickCountMax() + " 〜 " + (GlobalSettingsData.GetPickCountMax() + 2) + " 回";
    }

    // メニューに戻るボタンが押されたとき
    IEnumerator LoadSceneAsync()
    {
        // Begin to load the Scene you specify
        BindVoidManager.NextScene = "Title";
        AsyncOperation asyncLoading = SceneManager.LoadSceneAsync("BindVoid", LoadSceneMode.Single);

        yield return asyncLoading;
    }

    public void ButtonPush()
    {
        StartCoroutine(LoadSceneAsync());
    }
}
