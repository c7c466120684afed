/*
 * Shows one photo in a scene loaded additively, taking the photo name from the static Param, which
 * the caller must set before loading. Start lifts the photo above the ad banner, loads the photo's
 * asset bundle and then swaps the loading panel for the image. The close button or a tap on the
 * photo unloads the scene, and OnDestroy clears Param.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PhotoScene : MonoBehaviour
{
	public class Parameter
	{
		public string PhotoName;
	}
	public static Parameter Param = null;

	public PhotoView View;

	// Use this for initialization
	void Start ()
	{
		// Half the spare height around the centered photo panel is the gap below it. With a 1920
		// panel and an 1800 photo panel that gap is 60, so a banner 150 units tall lifts the photo
		// by 90.
		float offsetY = (View.PanelRT.rect.height - View.PhotoPanelRT.rect.height) * 0.5f;
		// Banner height is converted from screen pixels to panel units by its share of the screen
		// height.
		float bannerHeight = AdSwitcher.Banner.GetSize().y / AdSwitcher.Banner.GetScreenSize().y * View.PanelRT.rect.height;
		if (offsetY < bannerHeight)
		{
			View.PhotoPanelRT.anchoredPosition = new Vector2(0, bannerHeight - offsetY);
		}

		AssetBundleManager.StartLoad(Param.PhotoName, () =>
		{
			// The viewer may have been closed, and Param cleared, before the photo arrived.
			if (this == null)
				return;
			View.LoadingPanelRT.gameObject.SetActive(false);
			View.PhotoImage.gameObject.SetActive(true);
			View.PhotoImage.SetImage(Param.PhotoName, Param.PhotoName, false);

		});

		View.Closebutton.OnClickAsObservable().Subscribe(_ =>
		{
			// Unloads by class name, so the scene must carry the same name as this class.
			SceneManager.UnloadSceneAsync(GetType().Name);
		});

		View.PhotoImage.gameObject.AddComponent<ObservablePointerClickTrigger>().OnPointerClickAsObservable().Subscribe(_ =>
		{
			SceneManager.UnloadSceneAsync(GetType().Name);
		});

		GoogleAnalyticsV4.instance.LogEvent("ShowPhoto", Param.PhotoName, string.Empty, 0);

	}

	private void OnDestroy()
	{
		Param = null;
	}
}
