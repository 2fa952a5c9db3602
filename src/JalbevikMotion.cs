/*
 * Holds the character's animation state and drives its Animator parameters, voice and face. Each
 * SetParameters variant writes scene, sequence, locator, move count and the sleeping flag to the
 * Animator. It then either plays a random voice row matching scene, sequence and binaural channel
 * and shows that row's first face, or resets to the neutral face. UpdateFace, called each frame,
 * ends the voice once its clip length has passed, applies the row's second face after its delay,
 * and returns to neutral once talking stops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class JalbevikMotion {
	/// <summary>
	/// Values feed the Animator's Locator integer; the two 23 variants use 231 and 232 to stay
	/// distinct.
	/// </summary>
	public enum JalbevikLocator {
		Locator_7		= 7,
		Locator_13		= 13,
		Locator_14		= 14,
		Locator_17		= 17,
		Locator_20		= 20,
		Locator_23_1	= 231,
		Locator_23_2	= 232,
		Locator_27		= 27,
		Locator_30		= 30,
	}

	public enum JalbevikScene {
		First			=  0,
		Awake			=  1,
		EarPick_Extra 	=  2,
		EarPick_Normal	=  4,
		NoUp			= 12,
		NoMove_HandRise	= 10,
		NoMove_HandOnHip= 11,
		EarPick_Breath	=  3,
		Ending			=  6,
		Continue		=  7,
		OneMore			=  8,
		EndOfEnd		=  9,
	}
	
	const string MECANIM_KEY_Scene = "Scene";
	const string MECANIM_KEY_Sequence = "Sequence";
	const string MECANIM_KEY_LocatorChange = "LocatorChange";
	const string MECANIM_KEY_Locator = "Locator";
	const string MECANIM_KEY_MoveCount = "MoveCount";
	const string MECANIM_KEY_Sleeping = "Sleeping";
	
	const string VOICE_ASSET_FILE = "JalbevikVoice";
	const string FACE_ASSET_FILE = "JalbevikFace";

    // ---------------------------------
    // メンバ変数
    // ---------------------------------
    
    public JalbevikMotion.JalbevikScene SceneNo;
    public int SequenceNo;
	public JalbevikMotion.JalbevikLocator LocatorType;
	public int MoveCount;
	public bool Sleeping;

	public JalbevikVoiceData.Param VoiceDataParam;
	
	private List<JalbevikFaceData.Param> FaceList;	// 顔アニメ用データ
	private double FaceStartTime;
	private float FaceChangeTime;	// 途中で顔を変える秒数、変えた後は-1
	
	// ナゴミの声アニメ用計測データ
	private double VoiceStartTime;	// 現在再生中のナゴミの声の開始時間
    private double VoiceSpanTime;	// 現在再生中のナゴミの声の再生時間
    
    // ---------------------------------
    // パブリックメソッド
    // ---------------------------------
    
    public JalbevikMotion( JalbevikBridge _bridge, CachingLoad _loader, JalbevikScene _sceneNo, int _sequenceNo, JalbevikLocator _locatorType, int _moveCount, SleepPostureTracker.SleepPosture _posture, bool _soundBinaural, bool _shutdown ) {
	
		// Only the first sheet is read, and its first row serves as the neutral face for
		// ChangeNomalFace.
		FaceList = Resources.Load<JalbevikFaceData>(FACE_ASSET_FILE).sheets[0].list;
		FaceStartTime = 0;
		
		VoiceSpanTime = 0;
		VoiceStartTime = 0;
		
		SetParametersCore( _bridge, true, _loader, _sceneNo, _sequenceNo, _locatorType, _moveCount, _posture, _soundBinaural, _shutdown );
	}
	
	public void SetParameters( JalbevikBridge _bridge, CachingLoad _loader, JalbevikScene _sceneNo, int _sequenceNo, JalbevikLocator _locatorType, int _moveCount, SleepPostureTracker.SleepPosture _posture, bool _soundBinaural ) {
		SetParametersCore( _bridge, true, _loader, _sceneNo, _sequenceNo, _locatorType, _moveCount, _posture, _soundBinaural, false );
	}
	
	public void SetParametersAndNoVoice( JalbevikBridge _bridge, CachingLoad _loader, JalbevikScene _sceneNo, int _sequenceNo, JalbevikLocator _locatorType, int _moveCount, SleepPostureTracker.SleepPosture _posture, bool _shutdown ) {
		SetParametersCore( _bridge, false, _loader, _sceneNo, _sequenceNo, _locatorType, _moveCount, _posture, false, _shutdown );
	}

	private void SetParametersCore( JalbevikBridge _bridge, bool _voice, CachingLoad _loader, JalbevikScene _sceneNo, int _sequenceNo, JalbevikLocator _locatorType, int _moveCount, SleepPostureTracker.SleepPosture _posture, bool _soundBinaural, bool _shutdown ) {
		// Kept so that LocatorChange is true only when the locator differs from the last call. The
		// first call compares with the default 0, which no member uses, so it always reports a
		// change.
		JalbevikLocator prevLocatorType = LocatorType;
	
		SceneNo = _sceneNo;
        SequenceNo = _sequenceNo;
		LocatorType = _locatorType;
		MoveCount = _moveCount;
	
		// Any posture value other than exactly None or Sit counts as sleeping.
		Sleeping = !( ( _posture == SleepPostureTracker.SleepPosture.None ) || ( _posture == SleepPostureTracker.SleepPosture.Sit ) );
		
		_bridge.Animator.SetInteger( MECANIM_KEY_Scene, ( int )SceneNo );
		_bridge.Animator.SetInteger( MECANIM_KEY_Sequence, SequenceNo );
	
		_bridge.Animator.SetInteger( MECANIM_KEY_Locator, ( int )LocatorType );
		_bridge.Animator.SetBool( MECANIM_KEY_LocatorChange, ( LocatorType != prevLocatorType ) );
		_bridge.Animator.SetInteger( MECANIM_KEY_MoveCount, MoveCount );
	
		_bridge.Animator.SetBool( MECANIM_KEY_Sleeping, Sleeping );

		if( _voice ) {
			List<JalbevikVoiceData.Param> voice_list = Resources.Load<JalbevikVoiceData>(VOICE_ASSET_FILE).sheets[0].list;
						
			int binaural = 0;
			
			if( _soundBinaural ) {
				// Binaural column: 0 when off, 2 for Horizontal_Right_Sleep, and 1 for any other
				// posture.
				binaural = ( _posture == SleepPostureTracker.SleepPosture.Horizontal_Right_Sleep ) ? 2 : 1;
			}
			
			var list = ( from p in voice_list where p.scene == (int)_sceneNo && p.sequence == _sequenceNo && p.binaural == binaural select p ).ToList();
			// Integer Random.Range excludes its upper bound, so with three matching rows the index
			// is 0, 1 or 2.
			VoiceDataParam =  list[UnityEngine.Random.Range(0, list.Count)];
			
			PlayVoice( _bridge.LipSync, _loader.GetAudioClip( VoiceDataParam.no ) );
			ChangeFace( _bridge, VoiceDataParam.first );
			FaceChangeTime = VoiceDataParam.time;
			
			// A time of -1 means no face change during this voice; otherwise UpdateFace shows the
			// second face that many seconds after now.
			if( VoiceDataParam.time != -1 ) {
				FaceStartTime = Time.timeSinceLevelLoad;
			}
		} else {
			ChangeNomalFace( _bridge );
			VoiceDataParam = null;
		}
	}

	// 顔表情を変える
	public void ChangeFace( JalbevikBridge bridge, int targetNo ) {
	
		JalbevikFaceData.Param blendinfo = null;
	
		// Every listed blend shape is written, the target to 100 and the rest to 0, so the
		// previous expression is cleared.
		foreach (JalbevikFaceData.Param p in FaceList) {
			float weight = 0;

			if ( p.No == targetNo ) {
				blendinfo = p;	// リップシンクする情報用保持
				weight = 100;
			}
	
			bridge.SkinFace.SetBlendShapeWeight( p.BlendShapesIndex, weight );
		}
	
		bridge.EyeBlink.isActive = ( blendinfo.EyeBlinkEnable != 0 );
		bridge.LipSync.isSyncActive = ( blendinfo.LipSyncEnable != 0 );
	}

	// 顔表情を通常表情にする
	// 口パクはLipSyncに任せる
	public void ChangeNomalFace( JalbevikBridge _bridge ) {
		ChangeFace( _bridge, FaceList[0].No );
	}

	public void UpdateFace( JalbevikBridge _bridge ) {
		// Voice end is checked first, so the neutral-face branch can run in the same call that
		// clears isTalking.
		MonitoringVoice( _bridge.LipSync );
		
		if( VoiceDataParam == null ) {
			return;
		}
		
		// 途中で顔表情変更
		if( ( FaceChangeTime != -1 ) && ( ( Time.timeSinceLevelLoad - FaceStartTime ) >= FaceChangeTime ) ) {
			// Example: a time of 1.5 with FaceStartTime 10 switches to the second face on the
			// first frame at or after 11.5. Setting -1 then routes later calls to the branch
			// below.
			ChangeFace( _bridge, VoiceDataParam.second );
			FaceChangeTime = -1;
		}
		// 元に戻るタイミング
		// SequenceController.LateUpdateで通常表情にする
		else if( FaceChangeTime== -1 && !_bridge.LipSync.isTalking ) {
			ChangeNomalFace( _bridge );
		}
	}

	public int getNowFaceNo( SkinnedMeshRenderer _skinFace ) {
		foreach (JalbevikFaceData.Param p in FaceList) {
			float weight = _skinFace.GetBlendShapeWeight( p.BlendShapesIndex );
			if( weight == 100 ) {
				return p.No;
			}
		}
		return -1;	// 該当なし
	}

	private void PlayVoice( UnityChanLipSync _lipSync, AudioClip clip ) {
		_lipSync.Stop();

		_lipSync.audioClip = clip;
		
		_lipSync.Play();
		
		// ナゴミの声アニメ用計測
		VoiceSpanTime = clip.length;
		VoiceStartTime  = Time.timeSinceLevelLoad;
	}
	
	private void MonitoringVoice( UnityChanLipSync _lipSync ) {
		// ナゴミの声アニメ用計測
    	if( _lipSync.isTalking && ( ( Time.timeSinceLevelLoad - VoiceStartTime ) >= VoiceSpanTime ) ) {
			// Talking ends on elapsed time alone: a 4.2 s clip started at 20 is stopped on the
			// first frame at or after 24.2. isTalking is cleared here so the controller's waits
			// advance.
			_lipSync.isTalking = false;
			_lipSync.Stop();
			_lipSync.audioClip = null;
			
			VoiceSpanTime = 0;
			VoiceStartTime = 0;
		}
	}
}
