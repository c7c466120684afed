/*
 * Shows a dialog with a comment from the static Param beside a native ad, inset from the bottom by
 * the banner height; Start reads Param and OnDestroy clears it. Both buttons unload the scene and
 * load the next ad, and the ad button also opens the ad's link.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;
using System;

public class AdDialogScene : MonoBehaviour
{
	public static Parameter Param;
	public class Parameter
	{
		public string Comment;
		public string PositiveButtonText;
		public string NegativeButtonText;
	}

	[SerializeField]
	public AdDialogView View;

	void Start ()
	{
		if (!AssetBundleManager.IsLoaded ("ui_common")) {
			SceneManager.UnloadSceneAsync (this.GetType ().Name);
			return;
		}

		// The banner height in screen pixels is scaled to panel units by panel height / screen
		// height and becomes the bottom inset; e.g. 100 px on a 1920 px screen with a 1920-unit
		// panel gives 100.
		float topH = AdSwitcher.Banner.GetSize ().y * (View.AdPanelRT.rect.height / AdSwitcher.Banner.GetScreenSize ().y);
		View.AdPanelRT.offsetMin = new Vector2 (0, topH);

		View.CommentText.text = Param.Comment;

		var ad = AdSwitcher.NativeDialogAd.GetAdData ();
		View.AdText.text = "[PR] " + ad.shortText;

		AdSwitcher.NativeDialogAd.LoadImage (sprite => {
			View.AdImage.sprite = sprite;
		});

		AdSwitcher.NativeDialogAd.SendImpression ();

		View.AdButton.OnClickAsObservable ()
			.Subscribe (_ => {
				SceneManager.UnloadSceneAsync (this.GetType ().Name);
				AdSwitcher.NativeDialogAd.Load ();
				AdSwitcher.NativeDialogAd.OpenUrl ();
			});


		View.CloseButton.OnClickAsObservable ()
			.Subscribe (_ => {
				SceneManager.UnloadSceneAsync (this.GetType ().Name);
				AdSwitcher.NativeDialogAd.Load ();
			});
	}

	void OnDestroy ()
	{
		Param = null;
	}
}
