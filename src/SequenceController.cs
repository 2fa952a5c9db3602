/*
 * Drives the app's overall flow around the character. Start begins loading cached sound; when
 * loading ends a fade-in runs, and its OnFadeEnded callback builds the JalbevikMotion and lets
 * Update run. Each frame, Update advances the face and calls updateJalbevik. That state machine,
 * keyed on the motion's scene and sequence, reacts to posture changes from the tracker, to the
 * voice finishing and to WaitTimer timeouts by picking the next motion. Every motion change goes
 * through the setCurrentMotion families, which restart WaitTimer and refresh whether the end
 * dialog can be opened. Popup and dialog callbacks lead into the OneMore and EndOfEnd scenes, and
 * the final fade-out loads the next scene.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.EventSystems;

// ------------------------------------------------------
// アプリの制御部
// ------------------------------------------------------

// しおりシーケンス（主に時間経過によるおしゃべり動作）以外の
// アプリのおおまかな流れはこちらが担当

public class SequenceController : MonoBehaviour,
							   IGUIFadeReciever,
							   IContinueGUIReciever,
							   IEndDialogGUIReciever {
	/// <summary>
	/// Coarse phase: Playing makes NoUp and NoMove interruptions resume ear picking, anything else
	/// sends them to EarPick_Breath, and Ending blocks the end dialog.
	/// </summary>
	private enum JalbevikPart {
		Prologue,
		Playing,
		PreEnding,
		Ending,
		None
	}
								   
	// ---------------------------------
	// メンバ変数
	// ---------------------------------

	// プロパティ様なやつ
	public CachingLoad SoundLoader;
	public SleepPostureTracker UserTracker;
	/// <summary>
	/// OnFadeEnded builds the session only while this holds scene First; initJalbevik then replaces
	/// it with a voiced First/1 motion.
	/// </summary>
	public JalbevikMotion CurrentMotion;
	public GlobalSettings GlobalSettingsData;
	
	// ゲームオーバー時のポップアップ
	// Uguiのフローの都合上SequenceControllerに配置
	public GameObject ContinueGUI;
	public GameObject LoadingGUI;

	// フェードパネル
	// フェード処理はSceneControllerに任せる
	public GUIFader Fader;

	// デバッグ画面
	public MainDevugViewGUI MainDevugView;

	// セットアップ系
	public JalbevikBridge JalbevikBridgeInstance;
	public AudioSource BgmSource;
	
	/// <summary>
	/// Gates Update from the first ReStart until initJalbevik runs after the initial fade-in.
	/// </summary>
	private bool BundleLoaded;

	// 前回データ
	private JalbevikPart LastPart;
	private JalbevikMotion.JalbevikScene LastSceneNo;
	private SleepPostureTracker.SleepPosture LastPosture;
	private EndDialogGUI EndDialog;

	// 待機タイマー
	private double WaitTimer;

	// なごみ行動制御変数
	private int MoveCount;
	private int MainTalkCount;		// 会話回数、login時にSequenceControllerで初期化
	private int ExtraCountMaxNow;	// 横(ep2)の表示回数上限、会話回数＋ランダムで増える
	/// <summary>
	/// Counts finished EarPick_Extra sequence 1 scenes since the last main talk; PickingCount
	/// counts the other extra sequence.
	/// </summary>
	private int ExtraCount;
	private int PickingCountMaxNow;	// 横と縦のしおりを上げる動作の回数上限、会話回数＋ランダムで増える
	private int PickingCount;

	// ---------------------------------
	// メッセージコールバック
	// ---------------------------------

	// Use this for initialization
	void Awake () {
		// Black from the first frame, so nothing shows before the fade-in that follows loading.
		Fader.DrawBlackScreen();
	}

	// Use this for initialization
	void Start () {
		if( Application.platform == RuntimePlatform.Android ) {
			Application.targetFrameRate = 30;
		}else {
			Application.targetFrameRate = 60;
		}
		
		Cardboard.SDK.VRModeEnabled = GlobalSettings.GetVRMode();

		SoundLoader.StartLoadingCachedData();
		// When cached sound loading ends, EndOfLoad starts the fade-in whose completion creates
		// the motion.
		SoundLoader.SetEndListener( new CachingLoad.OnEnd( EndOfLoad ) );

		EndDialog = this.GetComponent<EndDialogGUI>();

		ReStart( true );
	}

	/// <summary>
	/// Resets per-session state. With first false it is reached from OneMore and goes straight to
	/// Awake/2 without reloading or fading.
	/// </summary>
	private void ReStart( bool first ) {
		// 一回のログイン毎でリセットされるパラメータ
		LastPart = JalbevikPart.Prologue;
        // Matches the scene the motion is about to be in, so the first update after a start or
        // restart sees no scene change. Any posture change then comes only from LastPosture, which
        // is reset to None here.
        LastSceneNo = first ? JalbevikMotion.JalbevikScene.First : JalbevikMotion.JalbevikScene.Awake;
		LastPosture = SleepPostureTracker.SleepPosture.None;
		
		WaitTimer = 0;

		MoveCount = 0;
		MainTalkCount = 0;
		ExtraCount = 0;
		PickingCount = 0;
		ExtraCountMaxNow = 0;
		PickingCountMaxNow = 0;
		
		// On a restart this runs before the new motion is set; setCurrentMotion then refreshes it
		// for Awake.
		setActiveEndDialog();
		
		if( first ) {
			BundleLoaded = false;
			this.ContinueGUI.SetActive(false);

			BgmSource.Play();
		} else {
			// 最初以外は規定の再生箇所から始める
			setCurrentMotion( JalbevikMotion.JalbevikScene.Awake, 2, JalbevikMotion.JalbevikLocator.Locator_7, false );
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Nothing runs until initJalbevik has built the motion.
		if( !BundleLoaded ) {
			return;
		}
		
		// 顔のアニメ処理
		CurrentMotion.UpdateFace( JalbevikBridgeInstance );

		// ナゴミのモーション制御
		updateJalbevik();
	}

	// Mecanim初期化
	private void initJalbevik() {

		// コンストラクタで再生内容を決める
		CurrentMotion = new JalbevikMotion( JalbevikBridgeInstance,
										  SoundLoader,
                                          JalbevikMotion.JalbevikScene.First,
                                          1,
                                          JalbevikMotion.JalbevikLocator.Locator_7,
                                          0,
                                          UserTracker.Posture,
                                          false,
                                          false
                                         );

		// 待機タイマーリセット
		WaitTimer = Time.timeSinceLevelLoad;
		
		// 一回目の読み込みか。
		BundleLoaded = true;
	}

	// ナゴミアニメの経過更新
	private void updateJalbevik() {

		UnityChanLipSync lipSync = JalbevikBridgeInstance.LipSync;

		int sequenceNo = CurrentMotion.SequenceNo;
		
		// シーン/体位変更判定
		bool sceneChenged = ( LastSceneNo != CurrentMotion.SceneNo );
		// A scene change counts as a posture change, so posture-driven branches re-evaluate right
		// after entering a new scene.
		bool postureChanged = ( LastPosture != UserTracker.Posture ) || sceneChenged;
		// Stored at once, so each change is seen on one frame only. A setCurrentMotion below that
		// changes SceneNo is reported as a change on the next frame.
		LastSceneNo = CurrentMotion.SceneNo;
		LastPosture = UserTracker.Posture;
		
	    //-----------------------------------------
	    // ナゴミのモーション/再生音選択
		//-----------------------------------------
		
		// 最初
		if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.First ) {
			
			// 横たわったとき
			if( postureChanged && ( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Sit ) == 0 ) ) {
				// Posture is tested by bits: with the Sit bit clear, Correct_Sleep_Mask bits lead
				// to Awake/4 and any other lying posture to Awake/5.
				if( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Correct_Sleep_Mask ) != 0 ) {
					setCurrentMotion( JalbevikMotion.JalbevikScene.Awake, 4, JalbevikMotion.JalbevikLocator.Locator_7, false );
				} else {
					setCurrentMotion( JalbevikMotion.JalbevikScene.Awake, 5, JalbevikMotion.JalbevikLocator.Locator_13, false );
				}
			}
			else if( !lipSync.isTalking ) {
				// ナース服を着たナゴミがセンサーの上でおじぎしているカット
				setCurrentMotion( JalbevikMotion.JalbevikScene.Awake, 2, JalbevikMotion.JalbevikLocator.Locator_7, false );
			}
		}
		
		// 目覚め&注意行動
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.Awake ) {

			// Sequences 2 and 3 alternate. After sequence 2's voice ends and
			// AwakeSeq2NextVoiceWaitTime passes, 3 plays; once 3 ends, the motion returns silently
			// to 2, restarting WaitTimer.
			if( sequenceNo == 2 || sequenceNo == 3 ) {	// 起き上がるがっかり
				
				// 眼鏡かけたり、まずいねみかた変更
				if( postureChanged && ( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Sit ) == 0 ) ) {
					if( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Correct_Sleep_Mask ) != 0 ) {
						this.setCurrentMotion( 4, JalbevikMotion.JalbevikLocator.Locator_7, false );
					} else {
						this.setCurrentMotion( 5, JalbevikMotion.JalbevikLocator.Locator_13, false );
					}
				}
				
				else if( !lipSync.isTalking ) {
					// ナゴミがセンサーゾーンの上で起き上がります
					if( sequenceNo == 2 ) {
						if( ( Time.timeSinceLevelLoad - WaitTimer ) > GlobalSettingsData.AwakeSeq2NextVoiceWaitTime ) {
							this.setCurrentMotion( 3, JalbevikMotion.JalbevikLocator.Locator_17, false );
						}
	                } else if( sequenceNo == 3 ) {
	                	// 戻る
	        			this.setCurrentMotionAndNoVoice( 2, JalbevikMotion.JalbevikLocator.Locator_7, false );
	                }
				}
				
			} else if( sequenceNo == 4 ) {	// 寝始める
				
				// 眼鏡はずしたり、正しい寝方に戻る
				if( postureChanged && ( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Correct_Sleep_Mask ) == 0 ) ) {
				
					// Leaving the correct posture: sitting returns silently to Awake/2, and any
					// other posture goes to Awake/5.
					if( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Sit ) != 0 ) {
						this.setCurrentMotionAndNoVoice( 2, JalbevikMotion.JalbevikLocator.Locator_7, true );
					} else {
						this.setCurrentMotion( 5, JalbevikMotion.JalbevikLocator.Locator_13, false );
					}
				}

				else if( !lipSync.isTalking ) {
					// Marks the main phase, so later NoUp and NoMove interruptions resume with
					// NextEarPickingScene instead of ending.
					LastPart = JalbevikPart.Playing;

					// メイン挨拶会話まで進める
					int seq = GlobalSettings.GetMainTalkSequenceNo( GlobalSettingsData );
					// The sequence comes from GlobalSettings; each finished main talk calls
					// UpdateMainTalkSequenceIndex before the next lookup.
					this.setCurrentMotion( JalbevikMotion.JalbevikScene.EarPick_Normal, seq, JalbevikMotion.JalbevikLocator.Locator_27, true );
				}
				
			}
			else if( sequenceNo == 5 ) {	// 健康的な寝方
            
                // Only postures outside Illegal_Sleep_Mask are acted on here: a correct one goes
                // to Awake/4, and anything else, sitting included, returns silently to Awake/2.
                if( postureChanged && ( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Illegal_Sleep_Mask ) == 0 ) ) {
					if( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Correct_Sleep_Mask ) != 0 ) {
						this.setCurrentMotion( 4, JalbevikMotion.JalbevikLocator.Locator_7, false );
					} else {
						this.setCurrentMotionAndNoVoice( 2, JalbevikMotion.JalbevikLocator.Locator_7, false );
					}
				}
				
				else if( !lipSync.isTalking && ( Time.timeSinceLevelLoad - WaitTimer ) > GlobalSettingsData.AwakeSeq5NextVoiceWaitTime ) {
				    // Replays sequence 5 with a newly drawn voice each time
				    // AwakeSeq5NextVoiceWaitTime of silence passes.
				    this.setCurrentMotion( 5, false );
				}
				
			}
			
		}
		
		// 耳掃除希望
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.EarPick_Normal ) {

			// True means the check has already switched to NoUp or NoMove (or only logged), so
			// this frame does nothing else.
			bool illegalShift = IllegalEarPickingSceneCheck( postureChanged );
			
			if( !illegalShift ) {
				if( !lipSync.isTalking ) {
					MainTalkCount++;
					GlobalSettings.UpdateMainTalkSequenceIndex( GlobalSettingsData );
					
					// Example: with GetMainTalkCountMax 3, the first and second finished talks
					// lead to extra scenes and the third to EarPick_Breath.
					if( MainTalkCount < GlobalSettingsData.GetMainTalkCountMax() ) {
						ExtraCount = 0;
						PickingCount = 0;
						
						// Integer Random.Range excludes the upper bound, so each limit is the
						// configured max or one more; a max of 2 gives 2 or 3.
						ExtraCountMaxNow = UnityEngine.Random.Range( GlobalSettingsData.GetExtraCountMax(), GlobalSettingsData.GetExtraCountMax() + 2 );
						PickingCountMaxNow = UnityEngine.Random.Range( GlobalSettingsData.GetPickCountMax(), GlobalSettingsData.GetPickCountMax() + 2 );
						
						NextEarPickingScene();
					} else {

						LastPart = JalbevikPart.PreEnding;

						// エンディングへ
						this.setCurrentMotion( JalbevikMotion.JalbevikScene.EarPick_Breath, 1, JalbevikMotion.JalbevikLocator.Locator_30, true );
					}
				} else if( postureChanged ) {
					// A posture change that stays correct replays the current sequence with a new
					// voice, and the binaural channel follows the new posture.
					this.setCurrentMotion( CurrentMotion.SequenceNo, true );
				}
			}
		}
		
		// 横しおり希望
		// 縦しおり希望
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.EarPick_Extra ) {

			bool illegalShift = IllegalEarPickingSceneCheck( postureChanged );
			
			if( !illegalShift ) {
				if( !lipSync.isTalking ) {
					// Sequence 1 counts toward ExtraCount and any other sequence toward
					// PickingCount, matching what NextEarPickingScene picks.
					if( CurrentMotion.SequenceNo == 1 ) {
						ExtraCount++;
					} else {
						PickingCount++;
					}

					NextEarPickingScene();
				} else if( postureChanged ) {
					this.setCurrentMotion( CurrentMotion.SequenceNo, true );
				}
			}
		}
		
		// 動いてはならない
		// 手を挙げる/腰にあてる
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.NoMove_HandRise ||
				 CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.NoMove_HandOnHip ) {

			// Lying down illegally goes to NoUp. Any other lying posture resumes ear picking if
			// LastPart is Playing, and otherwise jumps to EarPick_Breath.
			if( postureChanged && ( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Sit ) == 0 ) ) {
				if( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Illegal_Sleep_Mask ) != 0 ) {
					this.setCurrentMotion( JalbevikMotion.JalbevikScene.NoUp, 1, JalbevikMotion.JalbevikLocator.Locator_13, false );
				} else {
					if( LastPart == JalbevikPart.Playing ) {
						// 続きから再生
						this.NextEarPickingScene();
					} else {
						// 終了処理へ
						this.setCurrentMotion( JalbevikMotion.JalbevikScene.EarPick_Breath, 1, JalbevikMotion.JalbevikLocator.Locator_30, true );
					}
				}
			} else if( !lipSync.isTalking && ( ( Time.timeSinceLevelLoad - WaitTimer ) > GlobalSettingsData.NoMoveNextVoiceWaitTime ) ) {
				// Replays sequence 1 of the same scene and locator after NoMoveNextVoiceWaitTime
				// of silence; this overload sends move count 0 to the Animator.
				this.setCurrentMotion( 1, false );
			}
						
		}
		
		// 起き上がっては駄目
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.NoUp ) {
		
			// NoUp reacts only once the posture is outside Illegal_Sleep_Mask: sitting leads to a
			// NoMove scene, and lying elsewhere resumes or ends.
			if( postureChanged && ( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Illegal_Sleep_Mask ) == 0 ) ) {
				if( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Sit ) != 0 ) {
					// 手を腰にあてる、挙げるのはランダム
					this.setCurrentMotion( MoveCount <= 3 ? JalbevikMotion.JalbevikScene.NoMove_HandRise : JalbevikMotion.JalbevikScene.NoMove_HandOnHip, 1, JalbevikMotion.JalbevikLocator.Locator_13, MoveCount, false );
					MoveCount++;
				} else {
					if( LastPart == JalbevikPart.Playing ) {
						// 続きから再生
						this.NextEarPickingScene();
					} else {
						// 終了処理へ
						this.setCurrentMotion( JalbevikMotion.JalbevikScene.EarPick_Breath, 1, JalbevikMotion.JalbevikLocator.Locator_30, true );
					}
				}
			} else if( !lipSync.isTalking && ( ( Time.timeSinceLevelLoad - WaitTimer ) > GlobalSettingsData.NoUpNextVoiceWaitTime ) ) {
				this.setCurrentMotion( 1, false );
			}
						
		}
		
		// 挨拶+終了宣言
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.EarPick_Breath ) {

			bool illegalShift = IllegalEarPickingSceneCheck( postureChanged );
			
			if( !illegalShift ) {
				if( !lipSync.isTalking ) {
				
					// Ending also makes setActiveEndDialog disable the end dialog's touch object
					// until ReStart resets LastPart.
					LastPart = JalbevikPart.Ending;
					
					// 挨拶+終了宣言
					this.setCurrentMotion( JalbevikMotion.JalbevikScene.Ending, 1, JalbevikMotion.JalbevikLocator.Locator_7, false );
				} else if( postureChanged ) {
					this.setCurrentMotion( CurrentMotion.SequenceNo, true );
				}
			}
		}
		
		// 耳ほじ終了
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.Ending ) {

			// A posture change replays sequence 1 silently and restarts WaitTimer; the timing of
			// the last voiced motion still decides when isTalking clears.
			if( postureChanged ) {
				this.setCurrentMotionAndNoVoice( 1, false );
			} else if( !lipSync.isTalking ) {
				this.setCurrentMotion( JalbevikMotion.JalbevikScene.Continue, 1, JalbevikMotion.JalbevikLocator.Locator_7, false );
			}
			
		}
		
		// OneMoreプレイにするかの判定動画
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.Continue ) {

			if( postureChanged ) {
				this.setCurrentMotionAndNoVoice( 1, false );
			} else if( !lipSync.isTalking ) {
			
				// Uguiポップアップ
				if( !JalbevikUtility.isGamebObjectActive( this.ContinueGUI ) ) {
					// The popup's OnCircleFullGauge callback chooses OneMore or EndOfEnd. If no
					// choice comes within ContinueNextVoiceWaitTime, Continue/1 is replayed.
					this.ContinueGUI.SetActive( true );
				}
				
				// しおり抜かないと次
				if( ( Time.timeSinceLevelLoad - WaitTimer ) > GlobalSettingsData.ContinueNextVoiceWaitTime ) {
					// タイムアウト処理
					this.setCurrentMotion( 1, false );
				}
			}

		}
		
		// 再プレイ処理
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.OneMore ) {

			if( postureChanged ) {
				this.setCurrentMotionAndNoVoice( 1, false );
			} else if( !lipSync.isTalking ) {
			
                // リスタート
				this.ReStart( false );
			}

			// Runs regardless of talking, so the popup closes 0.5 s after entering OneMore even
			// while its voice plays.
			if( ( Time.timeSinceLevelLoad - WaitTimer ) > 0.5f ) {
				// Uguiポップアップ
				if( JalbevikUtility.isGamebObjectActive( this.ContinueGUI ) ) {
					this.ContinueGUI.SetActive( false );
				}
			}

		}
		
		// 完全終了処理
		else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.EndOfEnd ) {
			if( postureChanged ) {
			
				// SE止める
				this.setCurrentMotionAndNoVoice( 1, false );
				
			} else if( !lipSync.isTalking && CurrentMotion.SequenceNo != 99 ) {

				// 抜去手続きに移行した
				CurrentMotion.SequenceNo = 99;

    			// Sequence 99 marks the fade-out as issued so that it starts once. When the fade
    			// ends, OnFadeEnded sees EndOfEnd and loads the next scene.
    			Fader.FadeReStart( GUIFader.FadeType.Out, 3.0f );
			}
			
			// Uguiポップアップ
			// 終わりっぽさを消すため
			if( ( Time.timeSinceLevelLoad - WaitTimer ) > 0.5f ) {
				if( JalbevikUtility.isGamebObjectActive( this.ContinueGUI ) ) {
					this.ContinueGUI.SetActive( false );
				}
			}

		}
	}
	
	/// <summary>
	/// Runs when the posture leaves the correct set during ear picking or EarPick_Breath. Illegal
	/// lying goes to NoUp, sitting goes to a NoMove scene chosen by MoveCount, and a posture with
	/// neither bit only logs. All three cases return true, so callers skip their own handling that
	/// frame.
	/// </summary>
	private bool IllegalEarPickingSceneCheck( bool changedPosture ) {
		if( changedPosture && ( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Correct_Sleep_Mask ) == 0 ) ) {
		
			if( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Illegal_Sleep_Mask ) != 0 ) {
				this.setCurrentMotion( JalbevikMotion.JalbevikScene.NoUp, 1, JalbevikMotion.JalbevikLocator.Locator_13, false );
			} else if( ( UserTracker.Posture & SleepPostureTracker.SleepPosture.Sit ) != 0 ) {
				this.setCurrentMotion( MoveCount <= 3 ? JalbevikMotion.JalbevikScene.NoMove_HandRise : JalbevikMotion.JalbevikScene.NoMove_HandOnHip, 1, JalbevikMotion.JalbevikLocator.Locator_13, MoveCount, false );
				MoveCount++;
			} else {
				Debug.Log( "!!!!!!!!!! Bad Illegal Posture !!!!!!!!!!" );
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Picks the next scene from the counters. With both under their limits, extra sequence 1 or 2
	/// is chosen at 50% each. For example, ExtraCount 1 of 2 with PickingCount 3 of 3 leaves only
	/// sequence 1. With both at their limits, it falls back to EarPick_Normal with the configured
	/// main talk sequence.
	/// </summary>
	private void NextEarPickingScene() {
		JalbevikMotion.JalbevikScene scene = JalbevikMotion.JalbevikScene.EarPick_Normal;
		int no = 1;
		int rand = UnityEngine.Random.Range(0,100);
		
		// 横しおりと縦しおりの外出しする上限を超えているか。
		bool ExtraCountOver = ( ExtraCount >= ExtraCountMaxNow );
		bool PickingCountOver = ( PickingCount >= PickingCountMaxNow );
		
		Debug.Log( "Main" + MainTalkCount + " / " + GlobalSettingsData.GetMainTalkCountMax() + " Extra:" + ExtraCount + " / " + ExtraCountMaxNow + "(" + ExtraCountOver + ") " + "Picking:" + PickingCount + " / " + PickingCountMaxNow + "(" + PickingCountOver + ")" );
	
		Debug.Log( "======= (" + CurrentMotion.SceneNo + "," + CurrentMotion.SequenceNo );
		
		if( !ExtraCountOver && !PickingCountOver ) {
			scene = JalbevikMotion.JalbevikScene.EarPick_Extra;
			no = ( rand >= 50 ) ? 2 : 1;	// 2:50% 1:50%でランダムで発生
		} else if( !ExtraCountOver ) {
			scene = JalbevikMotion.JalbevikScene.EarPick_Extra;
			no = 1;
		} else if( !PickingCountOver ) {
			scene = JalbevikMotion.JalbevikScene.EarPick_Extra;
			no = 2;
		}
		
		Debug.Log( " => " + scene + "," + no );
		
		if( scene == JalbevikMotion.JalbevikScene.EarPick_Normal ) {
			int seq = GlobalSettings.GetMainTalkSequenceNo( GlobalSettingsData );
			this.setCurrentMotion( JalbevikMotion.JalbevikScene.EarPick_Normal, seq, JalbevikMotion.JalbevikLocator.Locator_27, true );
		} else if( scene == JalbevikMotion.JalbevikScene.EarPick_Extra ) {
			this.setCurrentMotion( JalbevikMotion.JalbevikScene.EarPick_Extra, no, JalbevikMotion.JalbevikLocator.Locator_27, true );
		}

		Debug.Log( " ==> " + CurrentMotion.SceneNo + "," + CurrentMotion.SequenceNo + ") ========" );
	}
	
	/// <summary>
	/// Every voiced overload ends here, filling an omitted scene or locator from the current motion
	/// and passing move count 0. Restarting WaitTimer makes each timeout measure from the latest
	/// motion change.
	/// </summary>
	private void setCurrentMotion( JalbevikMotion.JalbevikScene _sceneNo, int _sequenceNo, JalbevikMotion.JalbevikLocator _locatorType, int _moveCount, bool _soundBinaural ) {
		CurrentMotion.SetParameters( JalbevikBridgeInstance, SoundLoader, _sceneNo, _sequenceNo, _locatorType, _moveCount, UserTracker.Posture, _soundBinaural );
		
		WaitTimer = Time.timeSinceLevelLoad;
		
		this.setActiveEndDialog();
	}
	
	private void setCurrentMotion( JalbevikMotion.JalbevikScene _sceneNo, int _sequenceNo, JalbevikMotion.JalbevikLocator _locatorType, bool _soundBinaural ) {
		this.setCurrentMotion( _sceneNo, _sequenceNo, _locatorType, 0, _soundBinaural );
	}
	
	private void setCurrentMotion( int _sequenceNo, JalbevikMotion.JalbevikLocator _locatorType, bool _soundBinaural ) {
		this.setCurrentMotion( CurrentMotion.SceneNo, _sequenceNo, _locatorType, _soundBinaural );
	}
	
	private void setCurrentMotion( int _sequenceNo, bool _soundBinaural ) {
		this.setCurrentMotion( _sequenceNo, CurrentMotion.LocatorType, _soundBinaural );
	}
	
	/// <summary>
	/// Silent counterpart: the face goes neutral and VoiceDataParam becomes null, so UpdateFace
	/// stops timing face changes; the playing voice is not stopped here.
	/// </summary>
	private void setCurrentMotionAndNoVoice( JalbevikMotion.JalbevikScene _sceneNo, int _sequenceNo, JalbevikMotion.JalbevikLocator _locatorType, int _moveCount, bool _shutdown ) {
		CurrentMotion.SetParametersAndNoVoice( JalbevikBridgeInstance, SoundLoader, _sceneNo, _sequenceNo, _locatorType, _moveCount, UserTracker.Posture, _shutdown );
		
		WaitTimer = Time.timeSinceLevelLoad;
		
		this.setActiveEndDialog();
	}
	
	private void setCurrentMotionAndNoVoice( JalbevikMotion.JalbevikScene _sceneNo, int _sequenceNo, JalbevikMotion.JalbevikLocator _locatorType, bool _shutdown ) {
		this.setCurrentMotionAndNoVoice( _sceneNo, _sequenceNo, _locatorType, 0, _shutdown );
	}
	
	private void setCurrentMotionAndNoVoice( int _sequenceNo, JalbevikMotion.JalbevikLocator _locatorType, bool _shutdown ) {
		this.setCurrentMotionAndNoVoice( CurrentMotion.SceneNo, _sequenceNo, _locatorType, _shutdown );
	}
	
	private void setCurrentMotionAndNoVoice( int _sequenceNo, bool _shutdown ) {
		this.setCurrentMotionAndNoVoice( _sequenceNo, CurrentMotion.LocatorType, _shutdown );
	}

	// ---------------------------------
	// シーン遷移
	// ---------------------------------

	private IEnumerator LoadSceneAsync()
	{
		// Static values are set before the load starts, so they are already in place when the
		// loaded scene runs.
		TitleManager.SkipStart = true;

		BindVoidManager.NextScene = "Title";

		// シーン切り替え開始
		AsyncOperation asyncLoading = SceneManager.LoadSceneAsync("BindVoid");
		// 完了まで待機
		yield return asyncLoading;
	}

	// ---------------------------------
	// UGUIのPopupGUIから呼ばれるメソッド
	// ---------------------------------
	public void OnFadeEnded() {
		// With scene First the session starts. With EndOfEnd the BGM stops, the character is
		// hidden and the next scene loads. In any other scene the callback does nothing.
		if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.First ) {
			initJalbevik();
		} else if( CurrentMotion.SceneNo == JalbevikMotion.JalbevikScene.EndOfEnd ) {
		
			BgmSource.Stop();
			JalbevikBridgeInstance.gameObject.SetActive( false );
			LoadingGUI.SetActive(true);
			StartCoroutine( LoadSceneAsync() );
		}
	}
	
	public void OnCircleFullGauge( bool restart ) {
	     
	    // Ignored outside Continue; true replays via OneMore, and false ends via EndOfEnd.
	    if (CurrentMotion.SceneNo != JalbevikMotion.JalbevikScene.Continue) {
         return;
        }

		// リスタートするか、最初に戻るか。
		if( restart ) {
			this.setCurrentMotion( JalbevikMotion.JalbevikScene.OneMore, 1, JalbevikMotion.JalbevikLocator.Locator_7, false );
		} else {
			this.setCurrentMotion( JalbevikMotion.JalbevikScene.EndOfEnd, 1, JalbevikMotion.JalbevikLocator.Locator_20, false );
		}
	}

	// ---------------------------------
	// EndDialogから呼ばれるメソッド
	// ---------------------------------
	public void OnEndButtonClick() {
		// Reached from EndDialogGUI's second confirmation, in any scene where setActiveEndDialog
		// left its touch object enabled.
		GlobalSettings.RoundMainTalkSequenceIndex( GlobalSettingsData );
		this.setCurrentMotion( JalbevikMotion.JalbevikScene.EndOfEnd, 1, JalbevikMotion.JalbevikLocator.Locator_20, false );
		
	}
	
	private void setActiveEndDialog() {
		// Disabled in Ending, Continue, OneMore and EndOfEnd, and once LastPart is Ending, so the
		// dialog's touch object is shown only before the ending.
		bool canEnd = ( ( this.CurrentMotion.SceneNo != JalbevikMotion.JalbevikScene.Ending ) &&
					   	   ( this.CurrentMotion.SceneNo != JalbevikMotion.JalbevikScene.Continue ) &&
					   	   ( this.CurrentMotion.SceneNo != JalbevikMotion.JalbevikScene.OneMore ) &&
					   	   ( this.CurrentMotion.SceneNo != JalbevikMotion.JalbevikScene.EndOfEnd ) &&
					   	   ( LastPart != JalbevikPart.Ending )
					   	  );
		this.EndDialog.TouchGUI.SetActive( canEnd );
	}
	
	private void EndOfLoad() {
		// OnFadeEnded, the fade receiver callback, starts the session while the scene is still
		// First.
		this.Fader.FadeReStart( GUIFader.FadeType.In, 3.0f );
	}
}
