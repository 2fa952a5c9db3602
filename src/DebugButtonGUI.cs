using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugButtonGUI : MonoBehaviour {

    public Button DebugButton;

	// Use this for initialization
	void Start () {
        this.DebugButton.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}


    // メニューに戻るボタンが押されたとき
    IEnumerator LoadSceneAsync()
    {
        // Begin to load the Scene you specify
        BindVoidManager.NextScene = "Setting";
        AsyncOperation asyncLoading = SceneManager.LoadSceneAsync("BindVoid", LoadSceneMode.Single);

        yield return asyncLoading;
    }

    public void ButtonPush()
    {
        StartCoroutine(LoadSceneAsync());
    }
}
