/*
 * Downloads the voice asset bundle from the settings' URL into one fixed file under
 * persistentDataPath. A later call reads that file into audio clips kept by name. A caller sets
 * the listeners, then starts either coroutine: a failed download or a missing file calls the error
 * listener, and a finished run calls the end listener. IsDone and GetProgress read the WWW loader,
 * so before any download they give false and 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

// ------------------------------------------------------
// 音声アセットバンドルの読み込み
// ------------------------------------------------------

// ダウンロードしたアセットバンドルはpersistentDataPathにキャッシュする

public class CachingLoad : MonoBehaviour {

	public delegate void OnEnd();
	public delegate void OnError();

	// ---------------------------------
	// メンバ変数
	// ---------------------------------

	public GlobalSettings GlobalSettingsData;

	private const string CACHE_FILE = "voice.bundle";

	private OnEnd EndListener;
	private OnError ErrorListener;

	private WWW Loader;
	private Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();

	private string CachePath {
		get { return Path.Combine( Application.persistentDataPath, CACHE_FILE ); }
	}

	// ---------------------------------
	// パブリックメソッド
	// ---------------------------------

	public void SetEndListener( OnEnd listener ) {
		EndListener = listener;
	}

	public void SetErrorListener( OnError listener ) {
		ErrorListener = listener;
	}

	public void StartLoading() {
		StartCoroutine( Download() );
	}

	public bool IsDone() {
		return ( Loader != null ) && Loader.isDone;
	}

	public float GetProgress() {
		return ( Loader != null ) ? Loader.progress : 0.0f;
	}

	public void StartLoadingCachedData() {
		StartCoroutine( LoadCachedData() );
	}

	public AudioClip GetAudioClip( int no ) {
		AudioClip clip;
		// Clips are keyed by their names, so number 12 finds only a clip named "12"; an unknown
		// number gives null.
		Clips.TryGetValue( no.ToString(), out clip );
		return clip;
	}

	// ---------------------------------
	// コルーチン
	// ---------------------------------

	private IEnumerator Download() {
		Loader = new WWW( GlobalSettingsData.AssetBundleURLReleaseAndroid );
		yield return Loader;

		if( Loader.error != null ) {
			Debug.LogError( "AssetBundle download had an error " + Loader.error );
			callError();
			yield break;
		}

		Directory.CreateDirectory( Application.persistentDataPath );
		// Each download overwrites the cached file whole.
		File.WriteAllBytes( CachePath, Loader.bytes );

		callEnd();
	}

	private IEnumerator LoadCachedData() {
		// 呼び出し元がリスナーを設定してから読み込む
		yield return null;

		if( !File.Exists( CachePath ) ) {
			callError();
			yield break;
		}

		AssetBundle bundle = AssetBundle.LoadFromFile( CachePath );
		foreach( AudioClip clip in bundle.LoadAllAssets<AudioClip>() ) {
			// A later clip with the same name replaces an earlier one.
			Clips[clip.name] = clip;
		}
		// Passing false keeps the clips already loaded while the bundle's own data is released.
		bundle.Unload( false );

		callEnd();
	}

	private void callEnd() {
		if( EndListener != null ) {
			EndListener();
		}
	}

	private void callError() {
		if( ErrorListener != null ) {
			ErrorListener();
		}
	}
}
