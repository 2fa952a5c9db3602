/*
 * Fades a full-screen image in or out, or cross-fades one image into another, by setting alpha
 * each frame from the time since the fade began over its span. FadeReStart shows the curtain and
 * runs FadeImage's alpha from 1 to 0 for In, or from 0 to 1 for Out. CrossFadeReStart raises
 * CrossToImage from 0 to 1 above CrossFromImage. Reset and DrawBlackScreen stop a running fade
 * without sending its end event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// ------------------------------------------------------
// 画面のフェード
// ------------------------------------------------------

// フェードが終わるとターゲットにIGUIFadeReciever.OnFadeEndedを送る

public class GUIFader : MonoBehaviour {
	public enum FadeType {
		In,
		Out
	}

	// ---------------------------------
	// メンバ変数
	// ---------------------------------

	public GameObject Target;
	public GameObject Curtain;
	public Image FadeImage;
	public Image CrossFromImage;
	public Image CrossToImage;

	private bool Fading;
	private bool CrossFading;
	private FadeType Type;
	private float StartTime;
	private float SpanTime;

	// ---------------------------------
	// メッセージコールバック
	// ---------------------------------

	// Update is called once per frame
	void Update () {
		if( !Fading ) {
			return;
		}

		// For example, with StartTime 10 and SpanTime 2, Time.time 11 gives a rate of 0.5. A zero
		// span ends the fade on the first Update, because the rate is then infinite or NaN and so
		// not below 1.
		float rate = ( Time.time - StartTime ) / SpanTime;

		if( rate < 1.0f ) {
			if( CrossFading ) {
				setAlpha( CrossToImage, rate );
			} else {
				setAlpha( FadeImage, ( Type == FadeType.In ) ? 1.0f - rate : rate );
			}
			return;
		}

		Fading = false;

		if( CrossFading ) {
			// The finished picture moves to the from image and the to image goes clear, ready for
			// the next cross-fade.
			CrossFromImage.sprite = CrossToImage.sprite;
			setAlpha( CrossToImage, 0.0f );
		} else if( Type == FadeType.In ) {
			setAlpha( FadeImage, 0.0f );
			// A fade in ends by hiding the curtain; a fade out leaves it opaque.
			Curtain.SetActive( false );
		} else {
			setAlpha( FadeImage, 1.0f );
		}

		ExecuteEvents.Execute<IGUIFadeReciever>(
			Target,
			null,
			delegate (IGUIFadeReciever recieveTarget, BaseEventData y)
			{ recieveTarget.OnFadeEnded(); }
			);
	}

	// ---------------------------------
	// パブリックメソッド
	// ---------------------------------

	public void InitParams( GameObject target, GameObject curtain, Image fadeImage, Image crossFromImage, Image crossToImage ) {
		Target = target;
		Curtain = curtain;
		FadeImage = fadeImage;
		CrossFromImage = crossFromImage;
		CrossToImage = crossToImage;
	}

	public void Reset() {
		Fading = false;
		Curtain.SetActive( false );
	}

	public void DrawBlackScreen() {
		Fading = false;
		Curtain.SetActive( true );
		FadeImage.color = Color.black;
	}

	public void FadeReStart( FadeType type, float time ) {
		CrossFading = false;
		Type = type;
		Curtain.SetActive( true );
		setAlpha( FadeImage, ( type == FadeType.In ) ? 1.0f : 0.0f );
		begin( time );
	}

	public void FadeReStart( FadeType type, float time, GameObject target ) {
		Target = target;
		FadeReStart( type, time );
	}

	public void CrossFadeReStart( float time, GameObject target, GameObject curtain, Image crossFromImage, Image crossToImage ) {
		// The current FadeImage is passed back unchanged; only the target, curtain and cross-fade
		// images are replaced.
		InitParams( target, curtain, FadeImage, crossFromImage, crossToImage );
		CrossFading = true;
		Curtain.SetActive( true );
		setAlpha( CrossToImage, 0.0f );
		begin( time );
	}

	private void begin( float time ) {
		StartTime = Time.time;
		SpanTime = time;
		Fading = true;
	}

	private static void setAlpha( Image image, float alpha ) {
		Color color = image.color;
		color.a = alpha;
		image.color = color;
	}
}
