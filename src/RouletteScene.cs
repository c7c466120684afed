/*
 * Roulette screen loaded additively over the main scene. Start slides the panel up from below and
 * keeps input off until the slide ends. Once its asset bundles load, it shows the body and hides
 * the main scene. A spin starts when a video ad closes. startRoulette picks one of eight wheel
 * slots and applies that slot's reward at once through StartAction. It then plays the start banner
 * and a two-stage spin that stops on the slot. showResult runs ResultAction, and a tap runs
 * CloseAction. Closing slides the panel down, reactivates the main scene and unloads; OnDestroy
 * runs Param.Callback and clears Param.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RouletteScene : MonoBehaviour
{
	public class Parameter
	{
		public Action Callback;
	}
	public static Parameter Param = null;

	public RouletteView View;
	private MainScene mainScene;

	private void Awake()
	{
		// Picks the reward label: the photo one while HasPhotosDict has fewer than 12 entries,
		// otherwise the ticket one. The photo slot's CloseAction repeats this check.
		var photos = DataSerializer.GetData<Dictionary<string, bool>>(DataKeys.HasPhotosDict.ToString(), new Dictionary<string, bool>());
		bool hasRestPhoto = photos.Count < 12;
		View.RouletteItemTextPhotoGO.SetActive(hasRestPhoto);
		View.RouletteItemTextTicketGO.SetActive(!hasRestPhoto);
		// May be null; every use below checks it.
		this.mainScene = FindObjectOfType<MainScene>();
	}

	// Use this for initialization
	void Start ()
	{
		GoogleAnalyticsV4.instance.LogScreen (GetType().Name);

		this.registerTriggers();

		// Banner height in panel units; the body's bottom edge is raised by it so the content
		// stays above the banner.
		var bannerHeight = AdSwitcher.Banner.GetSize().y * (View.PanelRT.rect.height / AdSwitcher.Banner.GetScreenSize().y);
		this.View.BodyRT.offsetMin = new Vector2(0, bannerHeight);

		var originalPositionY = this.View.PanelRT.anchoredPosition.y;
		// The panel starts below the screen. With a 1920-unit panel and offsetMax.y of 0 it begins
		// at -1920, then tweens back to its saved Y in 0.6 s.
		var positionY = this.View.PanelRT.rect.height - this.View.PanelRT.offsetMax.y * 0.5f;
		this.View.PanelRT.anchoredPosition = new Vector2(0, -positionY);

		// Taps are ignored until the slide-in completes, which is also when the BGM starts.
		this.View.EventSystem.enabled = false;

		LeanTween
			.moveY(this.View.PanelRT, originalPositionY, 0.6f)
			.setEase(LeanTweenType.easeOutQuart)
			.setOnComplete(()
				=>
				{
					this.View.EventSystem.enabled = true;
					AudioManager.PlayBGM(new AssetBundleManager.AssetBundleNameSet("ui_roulette", "bgm_roulette"));
				});


		AssetBundleManager.StartLoad(new string[] { "ui_roulette", "ui_common", "photos_sm" }, () =>
		{
			// The roulette may have been closed before its bundles arrived.
			if (this == null)
				return;
			this.View.LoadingPanelGO.SetActive(false);
			this.View.BodyRT.gameObject.SetActive(true);
			AssetBundleImage.RefreshAllImage();
			if (this.mainScene != null)
			{
				this.mainScene.gameObject.SetActive(false);
			}
		});
	}

	void OnDestroy()
	{
		if (Param != null && Param.Callback != null)
		{
			Param.Callback();
		}
		Param = null;
	}

	private void registerTriggers()
	{
		this.View.StartButton.OnClickAsObservable().Subscribe(_ =>
			{
				// The closed handler is set before Show, so the spin starts when the ad closes
				// whatever its result or skip state. Sound stays muted while the ad plays.
				if (AdSwitcher.Video.IsLoaded())
				{
					AdSwitcher.Video.SetAdClosedHandler((adConfig, result, isSkipped) =>
						{
							this.startRoulette();
							GoogleAnalyticsV4.instance.LogEvent("VideoClosed", adConfig.AdName, result.ToString() + "/" + isSkipped.ToString(), 0L);
							AudioManager.Mute = false;
						});
					AdSwitcher.Video.Show();
					AudioManager.Mute = true;
					GoogleAnalyticsV4.instance.LogEvent("Video", "Roulette", string.Empty, 0L);
				}
				else
				{
					// Without a loaded ad no spin happens; an error dialog is loaded additively
					// instead.
					DialogScene.Param = new DialogScene.Parameter()
					{
						TitleText = Messages.ShowMovieErrorTitle,
						ContentText = Messages.ShowMovieErrorMessage,
						DialogHeight = 1160f,
					};
					SceneManager.LoadScene(typeof(DialogScene).Name, LoadSceneMode.Additive);
					GoogleAnalyticsV4.instance.LogException("VideoShowError : " + Application.internetReachability, false);
				}
			});

		// Shared by the close and no-roulette buttons. Input goes off and stays off, the main
		// scene comes back, and the panel slides down the slide-in distance before the scene
		// unloads.
		Action closeAction = () =>
		{
			this.View.EventSystem.enabled = false;
			var positionY = this.View.PanelRT.rect.height - this.View.PanelRT.offsetMax.y * 0.5f;
			if (mainScene != null)
			{
				this.mainScene.gameObject.SetActive(true);
			}

			LeanTween
				.moveY(this.View.PanelRT, -positionY, 0.6f)
				.setEase(LeanTweenType.easeOutQuart)
				.setOnComplete(()
					=>
					{
						SceneManager.UnloadSceneAsync(this.GetType().Name);
					});
		};

		this.View.CloseButton.OnClickAsObservable().Subscribe(_ =>
		{
			closeAction();
		});

		this.View.NoRouletteButton.OnClickAsObservable().Subscribe(_ =>
		{
			closeAction();
		});
	}

	private void startRoulette()
	{
		this.View.StartGO.SetActive(true);
		// The start image begins one panel width to the right and slides to one width left over
		// 1.5 s before the wheel turns.
		var refPosition = new Vector2(this.View.PanelRT.rect.width, 0);
		this.View.StartImageRT.anchoredPosition = refPosition;

		var rouletteRT = this.View.RouretteImage.GetComponent<RectTransform>();
		var rouletteItems = this.getRouletteItems();
		// Integer Range excludes its upper bound, so idx is 0 to 7, one value per slot.
		var idx = UnityEngine.Random.Range(0, rouletteItems.Length);
		// The reward is applied and saved now, before any animation plays.
		rouletteItems[idx].StartAction();

		// Each slot covers 45 degrees, and -2880 is eight full turns. From an angle of 0, idx 2
		// gives 112.5 - 360 = -247.5. The final angle is then -3127.5, which is 112.5 modulo 360,
		// the middle of that slot. The second stage lasts about 4.34 s.
		var rotateTo = 45f * (idx + 0.5f) - 360f - rouletteRT.rotation.eulerAngles.z;

		// Input stays off through the whole spin and until 0.5 s after the result appears.
		this.View.EventSystem.enabled = false;
		LeanTween.moveX(this.View.StartImageRT, refPosition.x * -1, 1.5f)
			.setOnComplete(() =>
				{
					this.View.StartGO.SetActive(false);
					this.View.StartImageRT.anchoredPosition = Vector2.zero;
					LeanTween.rotate(rouletteRT, -1440f, 2f)
						.setEase(LeanTweenType.easeInQuart)
						.setOnComplete(() =>
							{
								LeanTween.rotate(rouletteRT, -2880f + rotateTo, 4 + Mathf.Abs(rotateTo / 360f) * 0.5f)
									.setEase(LeanTweenType.easeOutQuart)
										.setOnComplete(() =>
											{
												this.showResult(rouletteItems[idx]);
											});
							});
				});
		AudioManager.PlaySE(new AssetBundleManager.AssetBundleNameSet("ui_roulette", "se_start_roulette"));
	}

	private void showResult(RouletteItem rouletteItem)
	{
		this.View.ResultPanelGO.SetActive(true);
		this.View.ResultImage.SetImage("ui_roulette", rouletteItem.ResultImageAssetName, true);
		// Slots built without text, the retry and the miss, hide the text line.
		if (rouletteItem.ResultText != null)
		{
			this.View.ResultText.gameObject.SetActive(true);
			this.View.ResultText.text = rouletteItem.ResultText;
		}
		else
		{
			this.View.ResultText.gameObject.SetActive(false);
		}
		// The tap handler is added only after 0.5 s, so early taps can't close the result. The
		// first tap disposes the subscription and removes the trigger, so each result closes once.
		LeanTween.delayedCall(0.5f, () =>
		{
			IDisposable disposable = null;
			var triggerComponent = this.View.ResultPanelGO.AddComponent<ObservablePointerClickTrigger>();
			disposable = triggerComponent.OnPointerClickAsObservable().Subscribe(_ =>
			{
				disposable.Dispose();
				Destroy(triggerComponent);
				this.View.ResultPanelGO.SetActive(false);
				rouletteItem.CloseAction();
			});
			this.View.EventSystem.enabled = true;
		});
		// Runs immediately, before the delayed tap handler exists.
		rouletteItem.ResultAction();
	}

	private RouletteItem[] getRouletteItems()
	{
		var iconImageRT = this.View.ResultIconImage.GetComponent<RectTransform>();
		var textRT = this.View.ResultText.GetComponent<RectTransform>();
		var textPosition = textRT.anchoredPosition;
		RouletteItem item1 = null;

		// Slot 1 gives a photo not yet owned, or a free ticket once none are left.
		var r = this.selectPhoto();
		if (r > -1)
		{
			var resultText = string.Format(Messages.RoulettePhotoMessage, r);
			// For example, r = 7 gives photo007.
			var photoName = string.Format("photo{0:D3}", r);

			item1 = new RouletteItem("effect_1st", resultText);
			item1.StartAction = () =>
			{
				var photos = DataSerializer.GetData<Dictionary<string, bool>>(DataKeys.HasPhotosDict.ToString(), new Dictionary<string, bool>());
				// selectPhoto only returns names missing from the dictionary, so Add does not meet
				// an existing key. The photo's bundle is requested ahead of opening it.
				photos.Add(photoName, true);
				DataSerializer.SetData(DataKeys.HasPhotosDict.ToString(), photos, true);
				AssetBundleManager.StartLoad(photoName, null);
				GoogleAnalyticsV4.instance.LogEvent("Roulette", "1st", photoName, 0L);
			};

			item1.ResultAction = () =>
			{
				this.View.ResultIconImage.gameObject.SetActive(true);
				this.View.ResultIconFrameImageRT.gameObject.SetActive(true);
				iconImageRT.anchoredPosition = new Vector2(0, -250f);
				this.View.ResultIconImage.SetImage("photos_sm", photoName + "_sm", true);
				textRT.anchoredPosition = new Vector2(0, -480f);
				this.View.ResultIconFrameImageRT.anchoredPosition = iconImageRT.anchoredPosition;
				// The frame takes the icon's position and is 10 units larger each way.
				this.View.ResultIconFrameImageRT.sizeDelta = new Vector2(iconImageRT.sizeDelta.x + 10f, iconImageRT.sizeDelta.y + 10f);
				AudioManager.PlaySE(new AssetBundleManager.AssetBundleNameSet("ui_roulette", "se_hit_roulette"));
			};

			item1.CloseAction = () =>
			{
				var photos = DataSerializer.GetData<Dictionary<string, bool>>(DataKeys.HasPhotosDict.ToString(), new Dictionary<string, bool>());
				// The dictionary now includes the new photo, so the labels are rechecked before
				// the photo opens in PhotoScene.
				bool hasRestPhoto = photos.Count < 12;
				this.View.RouletteItemTextPhotoGO.SetActive(hasRestPhoto);
				this.View.RouletteItemTextTicketGO.SetActive(!hasRestPhoto);


				PhotoScene.Param = new PhotoScene.Parameter() { PhotoName = photoName };
				SceneManager.LoadScene(typeof(PhotoScene).Name, LoadSceneMode.Additive);
				// Restores the text position captured before the result moved it.
				textRT.anchoredPosition = textPosition;
				this.View.ResultIconFrameImageRT.gameObject.SetActive(false);
				this.View.ResultIconImage.gameObject.SetActive(false);
			};
		}
		else
		{
			item1 = new RouletteItem("effect_1st", Messages.RouletteTicketMessage);
			item1.StartAction = () =>
			{
				this.addTicket();
				GoogleAnalyticsV4.instance.LogEvent("Roulette", "1st", "FeverTicket", 0L);
			};

			item1.ResultAction = () =>
			{
				this.View.ResultIconImage.gameObject.SetActive(true);
				iconImageRT.anchoredPosition = new Vector2(0, -200f);
				this.View.ResultIconImage.SetImage("ui_common", "ticket_icon", true);
				textRT.anchoredPosition = new Vector2(0, -380f);
				AudioManager.PlaySE(new AssetBundleManager.AssetBundleNameSet("ui_roulette", "se_hit_roulette"));
			};

			item1.CloseAction = () =>
			{
				textRT.anchoredPosition = textPosition;
				this.View.ResultIconImage.gameObject.SetActive(false);
			};
		}
		
		var item2 = new RouletteItem("effect_2nd", Messages.RouletteRecoveryFullMessage);
		item2.StartAction = () =>
		{
			if (this.mainScene != null)
			{
				this.mainScene.Model.BudgetPercent.Value = Constants.PercentValueMax;
			}
			GoogleAnalyticsV4.instance.LogEvent("Roulette", "2nd", string.Empty, 0L);
		};
		item2.ResultAction = () =>
		{
			AudioManager.PlaySE(new AssetBundleManager.AssetBundleNameSet("ui_roulette", "se_hit_roulette"));
		};

		var item3 = new RouletteItem("effect_3rd", Messages.RouletteRecoveryHalfMessage);
		item3.StartAction = () =>
		{
			if (this.mainScene != null)
			{
				// Adds 500 and clamps at PercentValueMax, so any value within 500 of the maximum
				// ends exactly at it.
				this.mainScene.Model.BudgetPercent.Value = Mathf.Min(this.mainScene.Model.BudgetPercent.Value + 500, Constants.PercentValueMax);
			}
			GoogleAnalyticsV4.instance.LogEvent("Roulette", "3rd", string.Empty, 0L);
		};
		item3.ResultAction = () =>
		{
			AudioManager.PlaySE(new AssetBundleManager.AssetBundleNameSet("ui_roulette", "se_hit_roulette"));
		};

		var item4 = new RouletteItem("effect_onemore");
		item4.CloseAction = () =>
		{
			// Spins again straight away, without another video.
			FindObjectOfType<RouletteScene>().startRoulette();
			GoogleAnalyticsV4.instance.LogEvent("Roulette", "ReTry", string.Empty, 0L);
		};
		item4.ResultAction = () =>
		{
			AudioManager.PlaySE(new AssetBundleManager.AssetBundleNameSet("ui_roulette", "se_retry_roulette"));
		};

		var item5 = new RouletteItem("effect_miss");
		item5.ResultAction = () =>
		{
			AudioManager.PlaySE(new AssetBundleManager.AssetBundleNameSet("ui_roulette", "se_miss_roulette"));
			GoogleAnalyticsV4.instance.LogEvent("Roulette", "Lose", string.Empty, 0L);
		};

		// Eight slots from five items. The full-recovery, half-recovery and retry items fill two
		// slots each, giving each a 2 in 8 chance against 1 in 8 for slot 1 and the miss. Slot
		// order matches idx in startRoulette.
		return new RouletteItem[] { item1, item2, item3, item4, item5, item2, item3, item4 };
	}

	/// <summary>
	/// One wheel outcome: the result image asset and optional text, plus actions run when the spin
	/// starts, when the result appears and when it is dismissed.
	/// </summary>
	private class RouletteItem
	{
		public string ResultImageAssetName;
		public string ResultText;
		public Action StartAction;
		public Action ResultAction;
		public Action CloseAction;
		public RouletteItem(string assetName, string resultText = null)
		{
			this.ResultImageAssetName = assetName;
			this.ResultText = resultText;
			// Empty defaults let startRoulette and showResult call every action without null
			// checks.
			this.StartAction = () => {};
			this.ResultAction = () => {};
			this.CloseAction = () => {};
		}
	}
		
	private void addTicket()
	{
		var num = DataSerializer.GetData(DataKeys.NumberOfFeverTicketFree.ToString(), 0);
		// Adds one free fever ticket and saves it with the true flag.
		DataSerializer.SetData(DataKeys.NumberOfFeverTicketFree.ToString(), num + 1, true);
	}

	/// <summary>
	/// Returns a random index of a photo not in HasPhotosDict, or -1 when all are owned.
	/// </summary>
	private int selectPhoto()
	{
		var photos = DataSerializer.GetData<Dictionary<string, bool>>(DataKeys.HasPhotosDict.ToString(), new Dictionary<string, bool>());
		var indexList = new List<int>();
		for (int i = 1; i <= Constants.NumberOfTalents; i++)
		{
			for (int j = 1; j <= Constants.NumberOfPhoto; j++)
			{
				// Indices run from 1 to NumberOfTalents × NumberOfPhoto. With 3 photos per talent,
				// talent 2 photo 1 is index 4, named photo004.
				var index = (i - 1) * Constants.NumberOfPhoto + j;
				var name = string.Format("photo{0:D3}", index);
				if (!photos.ContainsKey(name))
				{
					indexList.Add(index);
				}
			}
		}

		if (indexList.Count > 0)
		{
			var randomIdx = UnityEngine.Random.Range(0, indexList.Count);
			return indexList[randomIdx];
		}
		return -1;
	}
}
