/*
 * Loads Unity asset bundles from a remote base URL and keeps each loaded bundle in a static
 * dictionary keyed by bundle name. Each request goes through AssetBundleLoader.Create. Create
 * answers at once for a loaded bundle, adds the callback to the loader already running for that
 * name, or makes a hidden GameObject whose coroutine downloads the bundle and then runs every
 * queued callback. LoadAsset reads only from the stored bundles, so callers must wait for a load
 * callback or check IsLoaded first. CheckLoaded switches to LoadingScene when any requested bundle
 * is missing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class AssetBundleManager
{
	public const int Version = 1;
	/// <summary>
	/// The path is built from Version, so raising Version points every bundle URL at a different
	/// folder.
	/// </summary>
	private static readonly string baseUrl = "https://assets.example/game/asset_bundle/version_" + Version + "/android";

	private static Dictionary<string, AssetBundle> assetBundleDict = 
		new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Holds the loader for each bundle name still downloading; an entry is removed just before
	/// that loader runs its callbacks.
	/// </summary>
	private static Dictionary<string, AssetBundleLoader> assetBundleLoadingDict = 
		new Dictionary<string, AssetBundleLoader>();

	private class AssetBundleLoader : MonoBehaviour
	{
		private string assetBundleName;
		private List<System.Action> onCompleteList = new List<System.Action>();

		public static void Create(string assetBundleName, System.Action onComplete = null)
		{
			if (IsLoaded(assetBundleName))
			{
				if (onComplete != null)
				{
					onComplete();
				}
			}
			else if (isLoading(assetBundleName))
			{
				assetBundleLoadingDict[assetBundleName].AddOnCompleteAction(onComplete);
			}
			else
			{
				// The new loader is registered under its name at once, so a second request in the
				// same frame joins it instead of starting another download.
				GameObject gameObject = new GameObject("~AssetBundleLoader-" + assetBundleName);
				AssetBundleLoader assetBundleLoader = gameObject.AddComponent<AssetBundleLoader>();
				assetBundleLoader.assetBundleName = assetBundleName;
				assetBundleLoader.AddOnCompleteAction(onComplete);
				assetBundleLoadingDict[assetBundleName] = assetBundleLoader;
			}
		}

		public void AddOnCompleteAction(System.Action onComplete)
		{
			if (onComplete == null) return;
			this.onCompleteList.Add(onComplete);
		}

		private void Awake()
		{
			// Keeps the loader alive across scene loads, so a download started before LoadScene
			// still finishes and calls back.
			Object.DontDestroyOnLoad(gameObject);
		}

		private void Start()
		{
			StartCoroutine(loadAssetBundle());
		}

		private IEnumerator loadAssetBundle()
		{
			while (!Caching.ready)
			{
				yield return null;
			}
			string url = System.IO.Path.Combine(baseUrl, assetBundleName);

			while (true)
			{
				var cachedVersion = 1;
				// A fixed cache version of 1 lets Unity reuse a bundle already cached under that
				// version instead of downloading it again.
				WWW www = WWW.LoadFromCacheOrDownload(url, cachedVersion);
				yield return www;

				if (string.IsNullOrEmpty(www.error))
				{
					assetBundleDict[this.assetBundleName] = www.assetBundle;
					break;
				}
				else
				{
					// On an error the request is disposed and tried again on the next frame; the
					// loop repeats until a download succeeds, so callbacks run only after a
					// successful load.
					www.Dispose();
					yield return null;
				}
			}

			// Removed before the callbacks run, so inside them IsLoaded is true and isLoading is
			// false for this name.
			assetBundleLoadingDict.Remove(this.assetBundleName);
			this.onCompleteList.ForEach(delegate(System.Action action)
			{
				action();
			});
			Object.Destroy(gameObject);
		}
	}

	public class AssetBundleNameSet
	{
		public string AssetBundleName { get; private set; }

		public string AssetName { get; private set; }

		public AssetBundleNameSet(string assetBundleName, string assetName)
		{
			this.AssetBundleName = assetBundleName;
			this.AssetName = assetName;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (!(obj is AssetBundleNameSet))
			{
				return false;
			}
			AssetBundleNameSet assetBundleNameSet = (AssetBundleNameSet)obj;
			return this.AssetBundleName == assetBundleNameSet.AssetBundleName && this.AssetName == assetBundleNameSet.AssetName;
		}

		public override int GetHashCode()
		{
			return (this.AssetBundleName + "#" + this.AssetName).GetHashCode();
		}
	}

	public static void StartLoad(string assetBundleName, System.Action onComplete = null)
	{
		AssetBundleLoader.Create(assetBundleName, onComplete);
	}

	public static void StartLoad(string[] assetBundleNames, System.Action onComplete = null)
	{
		// Counts bundles still pending; each callback decrements it, and the one that brings it to
		// zero fires onComplete. Example: with names {a, b, a} and none loaded, a and b each start
		// a loader and the second a joins the loader for a. The count reaches 3, and onComplete
		// runs after the third callback.
		int loadingCounter = 0;
		for (int i = 0; i < assetBundleNames.Length; i++)
		{
			string assetBundleName = assetBundleNames[i];
			if (!IsLoaded(assetBundleName))
			{
				if (isLoading(assetBundleName))
				{
					assetBundleLoadingDict[assetBundleName].AddOnCompleteAction(delegate
					{
						loadingCounter--;
						if (loadingCounter == 0 && onComplete != null)
						{
							onComplete();
						}
					});
				}
				else
				{
					AssetBundleLoader.Create(assetBundleName, delegate
					{
						loadingCounter--;
						if (loadingCounter == 0 && onComplete != null)
						{
							onComplete();
						}
					});
				}
				// Incrementing after registering works because callbacks run only from a later
				// coroutine step, never during this loop.
				loadingCounter++;
			}
		}
		// When every bundle was already loaded, the count stays 0 and onComplete runs immediately,
		// before this method returns.
		if (loadingCounter == 0 && onComplete != null)
		{
			onComplete();
		}
	}

	public static bool IsLoaded(params string[] assetBundleNames)
	{
		// True only when every name maps to a non-null bundle; with no names at all it returns
		// true.
		return assetBundleNames.All((string ab) => (assetBundleDict.ContainsKey(ab) && assetBundleDict[ab] != null));
	}

	private static bool isLoading(string assetBundleName)
	{
		return assetBundleLoadingDict.ContainsKey(assetBundleName);
	}

	public static T LoadAsset<T>(string assetBundleName, string assetName) where T : Object
	{
		if (!IsLoaded(assetBundleName))
		{
			return null;
		}
		// A missing asset name gives null; an asset of another type makes the cast throw.
		return (T)assetBundleDict[assetBundleName].LoadAsset(assetName);
	}

	public static T LoadAsset<T>(AssetBundleNameSet assetBundleNameSet) where T : Object
	{
		return LoadAsset<T>(assetBundleNameSet.AssetBundleName, assetBundleNameSet.AssetName);
	}

	/// <summary>
	/// Stores the full name list, not only the missing names, together with returnScene in
	/// LoadingScene's static Param. It then loads the scene named after the LoadingScene type and
	/// returns false so the caller can stop its own setup.
	/// </summary>
	public static bool CheckLoaded(System.Type returnScene, params string[] assetBundleNames)
	{
		for (int i = 0; i < assetBundleNames.Length; i++)
		{
			string assetBundleName = assetBundleNames[i];
			if (!IsLoaded(assetBundleName))
			{
				LoadingScene.Param = new LoadingScene.Parameter
				{
					AssetBundleNames = assetBundleNames,
					ReturnScene = returnScene
				};
				UnityEngine.SceneManagement.SceneManager.LoadScene(typeof(LoadingScene).Name);
				return false;
			}
		}
		return true;
	}
}
