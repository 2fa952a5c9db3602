using UnityEngine;
using UnityEngine.UI;

public class MainDevugViewGUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
		MyActive = false;

		this.gameObject.SetActive( false );
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetTest( string text ) {
	}
	
	
	// ---------------------------
	// 変数
	// ---------------------------
	
	public Text DebugText;
	private bool MyActive;

}
