/*
 * On start, loads whichever scene the static NextScene names, so a caller sets NextScene and then
 * loads the BindVoid scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// ------------------------------------------------------
// シーン切り替えの中継
// ------------------------------------------------------

// どのシーン遷移もBindVoidを経由してNextSceneへ進む

public class BindVoidManager : MonoBehaviour {

	public static string NextScene;

	// Use this for initialization
	void Start () {
		SceneManager.LoadSceneAsync( NextScene );
	}
}
