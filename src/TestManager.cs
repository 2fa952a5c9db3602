/*
 * Start gives the lip-sync component its audio clip; OnClick then starts playback.
 */
using UnityEngine;

public class TestManager : MonoBehaviour {
	public UnityChanLipSync unityChanLipSync;
	public AudioClip audioClip;

	void Start () {
		unityChanLipSync.audioClip = this.audioClip;
	}
	
	void Update () {
	
	}

	public void OnClick(){
		unityChanLipSync.Play ();
	}
}
