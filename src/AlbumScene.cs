/*
 * Album screen that slides its panel up, loads the photo bundles, then fills a grid: owned photos
 * open PhotoScene, locked ones offer a dialog leading to RouletteScene. The main scene is hidden
 * once the bundles arrive and shown again on close. Param.Callback runs when the album is
 * destroyed, unless the locked-photo path has already passed it to RouletteScene and cleared
 * Param.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UniRx;
using System;

public class AlbumScene : MonoBehaviour
{
	public static Parameter Param;
	public class Parameter
	{
		public System.Action Callback;
	}

	[SerializeField]
	public AlbumView View;

	/// <summary>
	/// Found in Awake; it may be null when no MainScene exists, so every use is guarded.
	/// </summary>
	private MainScene mainScene;

	void Awake ()
	{
		mainScene = GameObject.FindObjectOfType<MainScene> ();
	}

	void Start ()
	{
		GoogleAnalyticsV4.instance.LogScreen (this.GetType ().Name);

		float defaultY = View.PanelRT.anchoredPosition.y;
		// Start position below the panel's resting place: its height minus half its top offset,
		// applied as a negative y, so the tween slides it up to defaultY in 0.6 s.
		float fromY = View.PanelRT.rect.height - View.PanelRT.offsetMax.y * 0.5f;
		View.PanelRT.anchoredPosition = new Vector2 (0f, -fromY);

		// Input stays off during the slide-in; it is re-enabled, and the album BGM starts, only
		// when the tween completes.
		View.EventSystem.enabled = false;
		LeanTween.moveY (View.PanelRT, defaultY, 0.6f)
			.setEase (LeanTweenType.easeOutQuint)
			.setOnComplete (() => {
			View.EventSystem.enabled = true;
				AudioManager.PlayBGM(new AssetBundleManager.AssetBundleNameSet("ui_album", "bgm_album"));
		});

		AssetBundleManager.StartLoad (new string[] {
				"ui_album",
				"photos_sm",
				"ui_common"
			},
			() => {
				// The album may have been closed before its bundles arrived.
				if (this == null)
					return;
				View.LoadingPanelGO.SetActive (false);
				View.BodyRT.gameObject.SetActive (true);
				AssetBundleImage.RefreshAllImage ();
				setPhotoImages ();

				if (mainScene != null) {
					mainScene.gameObject.SetActive (false);
				}
			}
		);

		View.CloseButton.OnClickAsObservable ()
			.Subscribe (_ => {
				closeDialog ();
			});
	}

	void OnDestroy ()
	{
		// Skipped when the locked-photo flow has already cleared Param and handed the callback to
		// RouletteScene.
		if (Param != null && Param.Callback != null) {
			Param.Callback ();
		}
		Param = null;
	}

	private void closeDialog ()
	{
		// Input is disabled for the slide-out; the scene unloads itself when the tween ends, which
		// triggers OnDestroy.
		View.EventSystem.enabled = false;
		if (mainScene != null) {
			mainScene.gameObject.SetActive (true);
		}

		float toY = View.PanelRT.rect.height - View.PanelRT.offsetMax.y * 0.5f;
		LeanTween.moveY (View.PanelRT, -toY, 0.6f)
			.setEase (LeanTweenType.easeOutQuint)
			.setOnComplete (() => {
			SceneManager.UnloadSceneAsync (this.GetType ().Name);
		});
	}

	private void setPhotoImages ()
	{
		// A photo counts as owned if its name is a key in the saved dictionary; the bool value is
		// not checked.
		var hasPhotosDict = DataSerializer.GetData (DataKeys.HasPhotosDict.ToString (), new Dictionary <string, bool> ());

		for (int i = 0; i < View.PhotoImages.Length; i++) {
			
			// Slot index maps to a 1-based three-digit name, e.g. i = 0 gives photo001 and the
			// thumbnail photo001_sm.
			string photoName = "photo" + string.Format ("{0:D3}", i + 1);

			var btn = View.PhotoImages [i].GetComponent<Button> ();
			if (hasPhotosDict.ContainsKey (photoName)) {
				View.PhotoImages [i].SetImage ("photos_sm", photoName + "_sm");
				btn.OnClickAsObservable ()
					.Subscribe (_ => {
						PhotoScene.Param = new PhotoScene.Parameter () {
							PhotoName = photoName,
						};
						SceneManager.LoadScene (typeof(PhotoScene).Name, LoadSceneMode.Additive);
					});
			} else {
				View.PhotoImages [i].SetImage ("photos_sm", "none_sm");
				// Locked thumbnails show no press feedback but still respond to clicks.
				btn.transition = Selectable.Transition.None;
				btn.OnClickAsObservable ()
					.Subscribe (_ => {
						DialogScene.Param = new DialogScene.Parameter () {
							TitleText = Messages.AlbumSecretPhotoTitle,
							ContentText = Messages.AlbumSecretPhotoMessage,
							PositiveButtonText = Messages.AlbumSecretPhotoButtonCaption,
							DialogHeight = 1230,
							PositiveButtonAction = () => {
								// Passes the album's callback on to RouletteScene and clears
								// Param, so OnDestroy does not also invoke it.
								SceneManager.UnloadSceneAsync (typeof(DialogScene).Name);
								RouletteScene.Param = new RouletteScene.Parameter () {
									Callback = Param.Callback
								};
								SceneManager.LoadScene (typeof(RouletteScene).Name, LoadSceneMode.Additive);
								closeDialog ();
								Param = null;
							},
						};
						SceneManager.LoadScene (typeof(DialogScene).Name, LoadSceneMode.Additive);
					});
			}
		}
	}
}
