/*
 * Holds the app's tuning values as an asset and reads and writes the user's choices in
 * PlayerPrefs, where a missing count falls back to the asset's default. The main talk position is
 * a static index, so it outlives scene loads and is shared by every instance. The settings
 * argument its methods take supplies only sizes and counts, and ResetMainTalkSequence ignores it.
 */
using UnityEngine;

// ------------------------------------------------------
// アプリの設定アセット
// ------------------------------------------------------

// ユーザーが変えた値はPlayerPrefsに保存する

public class GlobalSettings : ScriptableObject {

	// ---------------------------------
	// メンバ変数
	// ---------------------------------

	// アセットバンドルのURL
	public string VersionURLReleaseAndroid;
	public string AssetBundleURLReleaseAndroid;

	// 会話回数
	public int MainTalkSequenceSize;
	public int MainTalkCountDefault;
	public int ExtraCountDefault;
	public int PickCountDefault;

	// 待機時間
	public float HeadMoveSpanTime;
	public float AwakeSeq2NextVoiceWaitTime;
	public float AwakeSeq5NextVoiceWaitTime;
	public float NoMoveNextVoiceWaitTime;
	public float NoUpNextVoiceWaitTime;
	public float ContinueNextVoiceWaitTime;

	const string PREFS_KEY_MainTalkCountMax = "MainTalkCountMax";
	const string PREFS_KEY_ExtraCountMax = "ExtraCountMax";
	const string PREFS_KEY_PickCountMax = "PickCountMax";
	const string PREFS_KEY_VRMode = "VRMode";
	const string PREFS_KEY_DebugView = "DebugView";
	const string PREFS_KEY_DateVersion = "DateVersion";

	// 次のメイン会話の位置、シーンをまたいで保持
	private static int MainTalkSequenceIndex;

	// ---------------------------------
	// 保存値
	// ---------------------------------

	public int GetMainTalkCountMax() {
		return PlayerPrefs.GetInt( PREFS_KEY_MainTalkCountMax, MainTalkCountDefault );
	}

	public int GetExtraCountMax() {
		return PlayerPrefs.GetInt( PREFS_KEY_ExtraCountMax, ExtraCountDefault );
	}

	public int GetPickCountMax() {
		return PlayerPrefs.GetInt( PREFS_KEY_PickCountMax, PickCountDefault );
	}

	public static void SetMainTalkCountMax( int count ) {
		PlayerPrefs.SetInt( PREFS_KEY_MainTalkCountMax, count );
	}

	public static void SetExtraCountMax( int count ) {
		PlayerPrefs.SetInt( PREFS_KEY_ExtraCountMax, count );
	}

	public static void SetPickCountMax( int count ) {
		PlayerPrefs.SetInt( PREFS_KEY_PickCountMax, count );
	}

	public static bool GetVRMode() {
		// VR mode is on until set otherwise, while the debug view below is off until set.
		return PlayerPrefs.GetInt( PREFS_KEY_VRMode, 1 ) != 0;
	}

	public static void SetVRMode( bool enable ) {
		PlayerPrefs.SetInt( PREFS_KEY_VRMode, enable ? 1 : 0 );
	}

	public static bool GetDebugView() {
		return PlayerPrefs.GetInt( PREFS_KEY_DebugView, 0 ) != 0;
	}

	public static void SetDebugView( bool enable ) {
		PlayerPrefs.SetInt( PREFS_KEY_DebugView, enable ? 1 : 0 );
	}

	// ダウンロード済みの音声のバージョン
	public static string GetDateVersion() {
		return PlayerPrefs.GetString( PREFS_KEY_DateVersion, "" );
	}

	public static void SetDateVersion( string dateversion ) {
		PlayerPrefs.SetString( PREFS_KEY_DateVersion, dateversion );
	}

	// ---------------------------------
	// メイン会話の順番
	// ---------------------------------

	public static void ResetMainTalkSequence( GlobalSettings settings ) {
		MainTalkSequenceIndex = 0;
	}

	// 今のメイン会話のSequence番号（1〜MainTalkSequenceSize）
	public static int GetMainTalkSequenceNo( GlobalSettings settings ) {
		// The index is zero-based and the number one-based, so index 0 gives 1.
		return MainTalkSequenceIndex + 1;
	}

	// メイン会話ごとに次へ、最後の次は最初へ
	public static void UpdateMainTalkSequenceIndex( GlobalSettings settings ) {
		MainTalkSequenceIndex++;
		// For example, with MainTalkSequenceSize 6, index 5 steps to 6 and wraps to 0.
		if( MainTalkSequenceIndex >= settings.MainTalkSequenceSize ) {
			MainTalkSequenceIndex = 0;
		}
	}

	// 途中で終了したとき、次の会話回数分の区切りまで進める
	public static void RoundMainTalkSequenceIndex( GlobalSettings settings ) {
		int count = settings.GetMainTalkCountMax();
		// Jumps to the next multiple of the talk count. With count 3, index 4 becomes (4 / 3 + 1)
		// * 3 = 6, and with a size of 6 that wraps to 0. A count of 0 makes the division throw.
		MainTalkSequenceIndex = ( MainTalkSequenceIndex / count + 1 ) * count;
		if( MainTalkSequenceIndex >= settings.MainTalkSequenceSize ) {
			MainTalkSequenceIndex = 0;
		}
	}
}
