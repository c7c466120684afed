/*
 * Plays background music and sound effects from clips held in asset bundles, through two
 * AudioSources on one persistent GameObject that Initialize builds. When a clip's bundle is not
 * loaded yet, a request starts the load through AssetBundleManager and plays the clip in its
 * callback. currentBgm tracks the last started track so that repeat requests are ignored.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// These static accessors use the sources directly, so Initialize must run first; BGMVolume
	/// touches only the music source, while Mute covers both.
	/// </summary>
	public static float BGMVolume
	{
		get { return bgmSource.volume; }
		set { bgmSource.volume = value; }
	}

	public static bool Mute
	{
		get { return bgmSource.mute; }
		set
		{
			bgmSource.mute = value;
			seSource.mute = value;
		}
	}

	private static GameObject go = null;
	private static AudioSource bgmSource;
	private static AudioSource seSource;

	/// <summary>
	/// Calling it again replaces the old object and both sources; BGM and SE volume and mute
	/// settings are reset, and the next PlayBGM plays even the track that was playing.
	/// </summary>
	public static void Initialize()
	{
		if (go != null)
		{
			Destroy (go);
			go = null;
		}
		currentBgm = null;

		go = new GameObject ("~AudioManager");
		go.AddComponent <AudioListener> ();

		bgmSource = go.AddComponent<AudioSource>();
		bgmSource.playOnAwake = false;
		bgmSource.loop = true;

		seSource = go.AddComponent<AudioSource>();
		seSource.playOnAwake = false;

		GameObject.DontDestroyOnLoad (go);
	}

	private static AssetBundleManager.AssetBundleNameSet currentBgm;
	public static void PlayBGM(AssetBundleManager.AssetBundleNameSet bgm)
	{
		if (bgmSource == null) return;
		// Equals compares bundle and asset names, so a new AssetBundleNameSet with the same names
		// counts as the same track.
		if (currentBgm != null && currentBgm.Equals(bgm)) return;

		if (AssetBundleManager.IsLoaded(bgm.AssetBundleName))
		{
			bgmSource.clip = AssetBundleManager.LoadAsset<AudioClip>(bgm);
			bgmSource.Play();
			currentBgm = bgm;
		}
		else
		{
			AssetBundleManager.StartLoad(bgm.AssetBundleName, delegate {
				// This check compares references, so the clip plays unless this very instance
				// became current while the bundle was loading.
				if (currentBgm != bgm)
				{
					bgmSource.clip = AssetBundleManager.LoadAsset<AudioClip>(bgm);
					bgmSource.Play();
					currentBgm = bgm;
				}
			});
		}
	}
	
	public static void StopBGM()
	{
		if (bgmSource == null) return;
		bgmSource.Stop();
		currentBgm = null;
	}
	
	public static void PlaySE(AssetBundleManager.AssetBundleNameSet se)
	{
		if (AssetBundleManager.IsLoaded(se.AssetBundleName))
		{
			AudioClip clip = AssetBundleManager.LoadAsset<AudioClip>(se);
			// PlayOneShot lets effects overlap on the single source instead of cutting each other
			// off.
			seSource.PlayOneShot(clip);
		}
		else
		{
			AssetBundleManager.StartLoad(se.AssetBundleName, delegate {
				AudioClip clip = AssetBundleManager.LoadAsset<AudioClip>(se);
				seSource.PlayOneShot(clip);
			});
		}
	}
	
	/// <summary>
	/// The bundles must already be loaded, since LoadAsset returns null for an unloaded bundle;
	/// LoadAudioData then loads each clip's sample data ahead of playback.
	/// </summary>
	public static void PreLoad(params AssetBundleManager.AssetBundleNameSet[] abs)
	{
		foreach (AssetBundleManager.AssetBundleNameSet ab in abs)
		{
			AudioClip clip = AssetBundleManager.LoadAsset<AudioClip>(ab);
			clip.LoadAudioData();
		}
	}
	
	public static void PreLoad(string assetBundleName, params string[] assetNames)
	{
		foreach (string assetName in assetNames)
		{
			AudioClip clip = AssetBundleManager.LoadAsset<AudioClip>(assetBundleName, assetName);
			clip.LoadAudioData();
		}
	}
}
