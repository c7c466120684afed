// Test helpers: the engine player's part stepped with a fixed deltaTime, and a fresh save folder for each test.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected const float Dt = 1f / 60f;
	readonly StringWriter log = new StringWriter ();
	readonly TextWriter stdout = Console.Out;

	protected GameTest ()
	{
		EnginePlayer.Quit ();
		// The game's statics outlive a quit: what a new start of the program would have fresh.
		foreach (var name in new[] { "assetBundleDict", "assetBundleLoadingDict" })
			BundleTable (name).Clear ();
		typeof(ReviewManager).GetField ("enableReviewDialog", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, false);
		AdSwitcherInterstitial.VideoAvailable = true;
		Application.persistentDataPath = Path.Combine (Path.GetTempPath (), "game-tests", Guid.NewGuid ().ToString ("N"));
		Console.SetOut (log);
	}

	public void Dispose ()
	{
		EnginePlayer.Quit ();
		Console.SetOut (stdout);
	}

	protected string Log => log.ToString ();

	/// <summary>AssetBundleManager's table of the loaded bundles, or of the loads running.</summary>
	protected static IDictionary BundleTable (string name) =>
		(IDictionary) typeof(AssetBundleManager).GetField (name, BindingFlags.NonPublic | BindingFlags.Static).GetValue (null);

	protected static void Run (float seconds)
	{
		for (float t = 0; t < seconds; t += Dt)
			EnginePlayer.Frame (Dt);
	}

	protected static void Tap (string path, int nth = 1)
	{
		Assert.True (EnginePlayer.Tap (path, nth), "nothing to tap: " + path);
		EnginePlayer.Frame (Dt);
	}

	protected static GameObject Find (string path, int nth = 1) => EnginePlayer.Find (path, nth);

	protected static string TextOf (string path) => Find (path).GetComponent<Text> ().text;

	protected static bool On (string path) => Find (path).GetComponent<Button> ().interactable;

	protected static int Count (DataKeys key) => DataSerializer.GetData (key.ToString (), 0);

	protected static T FindScene<T> () where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T> ();

	/// <summary>Starts the program as the player does and runs the given seconds.</summary>
	protected static void Boot (float seconds = 3)
	{
		SceneManager.LoadScene ("BootScene");
		Run (seconds);
	}

	/// <summary>Starts on the main screen: the first story event already seen.</summary>
	protected static MainScene BootToMain (float seconds = 3)
	{
		var talent = TalentData.GetData ();
		talent.CurrentEventNumber = 2;
		talent.CurrentPage = TalentData.Page.Main;
		Boot (seconds);
		return FindScene<MainScene> ();
	}
}
