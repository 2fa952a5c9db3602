/*
 * Runs a two-step quit confirmation. While Sequence is 0 and WindowObject is inactive, a new touch
 * opens the dialog with FIRST_SENTENCE. OnClick(0) then shows SECOND_SENTENCE, and a second
 * OnClick(0) sets Sequence to 2 and sends OnEndButtonClick to IEndDialogGUIReciever components on
 * this object. Any other button closes the dialog and returns Sequence to 0.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class EndDialogGUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Sequence = 0;
		DialogAnimator = TouchGUI.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		bool touchBegan = Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;

		if( touchBegan && Sequence == 0 && !JalbevikUtility.isGamebObjectActive(WindowObject) ) {
			Sentence.text = FIRST_SENTENCE;
			DialogAnimator.SetTrigger("Open");
		}
	}

	public void OnClick( int no ) {
		if( Sequence == 0 ) {
			if( no == 0 ) {
				Sequence = 1;
				Sentence.text = SECOND_SENTENCE;
				DialogAnimator.SetTrigger("Open");
			} else {
				Sequence = 0;
				DialogAnimator.SetTrigger("Close");
			}
		} else if( Sequence == 1 ) {
			if( no == 0 ) {
				Sequence = 2;

				// Sequence stays 2 afterwards, so Update no longer reopens the dialog and OnClick
				// ignores further clicks.
				ExecuteEvents.Execute<IEndDialogGUIReciever>(
					gameObject,
					null,
					delegate (IEndDialogGUIReciever recieveTarget, BaseEventData y)
					{ recieveTarget.OnEndButtonClick(); }
					);

			} else {
				Sequence = 0;
			}
			DialogAnimator.SetTrigger("Close");
		}
	}

	// ---------------------------------------
	// メンバ変数
	// ---------------------------------------
	
	private const string FIRST_SENTENCE = "ゲームを終了しますか？";
	private const string SECOND_SENTENCE = "本当に終了しますか？";
	
	public GameObject TouchGUI;
	public GameObject WindowObject;
	public Text Sentence;
	
	private int Sequence;
	private Animator DialogAnimator;
}
