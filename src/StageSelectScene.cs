/*
 * Runs the stage select screen. Awake checks the ui_common asset bundle. Start logs the screen and
 * wires the back button to fade back to the main scene, disabling it when the current talent is
 * cleared. It also plays the game BGM if ui_main is loaded.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


[Serializable]
public class StageSelectView
{
	public Button BackButton;
}





public class StageSelectScene : MonoBehaviour
{

	public StageSelectView View;


	void Awake ()
	{
		AssetBundleManager.CheckLoaded (GetType (), new string[] { "ui_common" });
	}

	
	void Start ()
	{
		GoogleAnalyticsV4.instance.LogScreen (GetType ().Name);

		registerTriggers ();

		if (TalentData.GetData (null).Cleared) {
			View.BackButton.interactable = false;
		}

		if (AssetBundleManager.IsLoaded (new string[] { "ui_main" })) {
			AudioManager.PlayBGM (new AssetBundleManager.AssetBundleNameSet ("ui_main", "bgm_game"));
		}
	}


	void registerTriggers ()
	{
		View.BackButton.OnClickAsObservable ().Subscribe (_ => 
			{
				Fade.LoadScene (typeof(MainScene).Name).SetFadeTime (0.5f);
			}
		);
	}


}
