/*
 * Plays a talent's scripted event. Each tap advances EventScriptData by one line, updating the
 * talent pose, text box and background. When the script ends it returns to MainScene or, after the
 * last event, runs the stage-clear sequence into StageSelectScene. On the Achieve page it instead
 * shows one line with two randomly placed choice buttons, and the chosen reaction replaces that
 * line's text and face. The TalentData read in Awake is shared state; its page decides the
 * required bundles, image positions and flow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;
using System;

public class EventScene : MonoBehaviour
{
	[SerializeField]
	public EventView View;

	public TextBoxPresenter TextBoxPresenter;

	private TalentData talentData;

	private EventScriptData textData;

	void Awake ()
	{
		talentData = TalentData.GetData ();

		// On the Event page ui_common is not among the bundles checked; other pages check it along
		// with the talent's own bundle.
		if (talentData.CurrentPage == TalentData.Page.Event) {
			AssetBundleManager.CheckLoaded (GetType (), "ui_event", talentData.Id);
		} else {
			AssetBundleManager.CheckLoaded (GetType (), "ui_event", "ui_common", talentData.Id);
		}
	}

	void Start ()
	{
		GoogleAnalyticsV4.instance.LogScreen (this.GetType ().Name);
		registerTriggers ();

		textData = new EventScriptData (talentData.Id);

		if (talentData.CurrentPage == TalentData.Page.Achieve) {
			// The Achieve page raises the message window to y = 360.
			View.MessageWindowRT.anchoredPosition = new Vector2 (0f, 360);
		}

		//バナー分を引く
		float topH = AdSwitcher.Banner.GetSize ().y * (View.PanelRT.rect.height / AdSwitcher.Banner.GetScreenSize ().y);
		// The banner height in screen pixels, scaled by panel height / screen height, becomes the
		// panel's bottom inset.
		View.PanelRT.offsetMin = new Vector2 (0, topH);

		if (talentData.CurrentPage == TalentData.Page.Achieve) {
			showAchieveSelectButtons ();
		} else {
			// The first line appears after a 0.5 s delay and without the scroll sound.
			Observable.Timer (TimeSpan.FromSeconds (0.5))
				.Subscribe (t => {
					nextLine (true);
				});
		}

		AudioManager.PlayBGM (new AssetBundleManager.AssetBundleNameSet ("ui_event", "bgm_event"));
	}

	private void registerTriggers ()
	{
		this.OnDestroyAsObservable ()
			.Subscribe (_ => {
				// Cancels every LeanTween tween, not only this scene's, so fades and effects stop
				// when the scene goes.
				LeanTween.cancelAll ();
			});

		// A tap advances only while input is enabled and either no choice is showing or one has
		// been made; both buttons are disabled together, so checking the left one is enough.
		TextBoxPresenter.NextTextCallback = () => {
			if (View.EventSystem.enabled) {
				if (!View.SelectButtonsRT.gameObject.activeSelf || !View.SelectButtonLeft.interactable) {
					nextLine ();
				}
			}
		};
	}

	private void nextLine (bool isFirst = false, EventScriptData.LineData lineData = null, bool noWait = false)
	{
		// Callers may pass a line instead of reading the next one; the choice path replays a
		// modified line this way.
		if (lineData == null) {
			lineData = textData.NextLine ();
		}

		if (!isFirst) {
			AudioManager.PlaySE (new AssetBundleManager.AssetBundleNameSet ("ui_event", "se_scroll_text"));
		}

		initTalentImage ();

		// A null line means the script has ended.
		if (lineData == null) {
			moveToNextScene ();
			return;
		}

		// A fade out and in is used only when body or zoom changes; a face-only change swaps
		// instantly, and the first line never fades.
		bool needFadeOut = (View.TalentImage.BodyType != lineData.TalentBodyType || View.TalentImage.Zoom != lineData.Zoom);

		TextBoxPresenter.ClearText ();
		if (!isFirst && needFadeOut) {
			View.TalentImage.FadeOut (() => {
				View.TalentImage.Change (lineData.TalentBodyType, lineData.TalentFaceType, lineData.Zoom);
				View.TalentImage.FadeIn (() => {
					setLineToTextBox (lineData, noWait);
				});
			});
		} else {
			View.TalentImage.Change (lineData.TalentBodyType, lineData.TalentFaceType, lineData.Zoom);
			setLineToTextBox (lineData, noWait);
		}

		//背景セット
		bool isChangedBackgroundImage = (View.BackgroundAssetBundleImage.AssetName != lineData.BackgroundImageName);
		View.BackgroundAssetBundleImage.SetImage ("ui_event", lineData.BackgroundImageName, true);
		// 画面外にはみ出ないように
		var rt = View.BackgroundAssetBundleImage.GetComponent <RectTransform> ();
		float height = View.CanvasScaler.referenceResolution.y;
		// Scales the background to the canvas reference height while keeping its aspect ratio;
		// e.g. 1000×500 with a reference height of 1920 becomes 3840×1920.
		rt.sizeDelta = new Vector2 (rt.sizeDelta.x * (height / rt.sizeDelta.y), height);

		if (!isFirst && isChangedBackgroundImage) {
			View.BackgroundFadeImage.FadeIn ();
		}
	}

	#region TalentImage
	private void initTalentImage ()
	{
		if (View.TalentImage == null) {
			// Instantiated from the talent's own bundle on first use and reused afterwards.
			var resource = AssetBundleManager.LoadAsset<GameObject> (talentData.Id, "TalentImage");
			var instance = Instantiate (resource);
			var instanceRT = instance.GetComponent<RectTransform> ();
			instanceRT.SetParent (View.TalentPanelRT);

			View.TalentImage = instance.GetComponent<TalentImage> ();

			// On the Event page the normal and zoom slots take the Zoom1 and Zoom2 positions; on
			// other pages they take Normal and Zoom1, so each pose is one step closer during
			// events.
			if (talentData.CurrentPage == TalentData.Page.Event) {
				View.TalentImage.NormalPosition = talentData.Zoom1Position.vec2;
				View.TalentImage.NormalScale = talentData.Zoom1Position.scale;
				View.TalentImage.ZoomPosition = talentData.Zoom2Position.vec2;
				View.TalentImage.ZoomScale = talentData.Zoom2Position.scale;

			} else {
				View.TalentImage.NormalPosition = talentData.NormalPosition.vec2;
				View.TalentImage.NormalScale = talentData.NormalPosition.scale;
				View.TalentImage.ZoomPosition = talentData.Zoom1Position.vec2;
				View.TalentImage.ZoomScale = talentData.Zoom1Position.scale;
			}
		}
	}
	#endregion

	#region MessageWindow
	private void setLineToTextBox (EventScriptData.LineData lineData, bool noWait = false)
	{
		TextBoxPresenter.SetNewText (lineData.TalentName, lineData.Text, noWait);
	}
	#endregion

	#region SelectButton

	private void showAchieveSelectButtons ()
	{
		var lineData = textData.NextLine ();
		// Both choices are required; otherwise this returns before showing the line or the
		// buttons.
		if (lineData.SelectDataGood == null || lineData.SelectDataBad == null) {
			return;
		}
		// Shown as a first line, with no scroll sound or fade, and with noWait passed to the text
		// box.
		nextLine (true, lineData, true);

		// Filled by the coin flip below; the integer Random.Range(0, 2) yields 0 or 1, so the good
		// choice lands left or right with equal chance.
		Button goodButton = null;
		Button badButton = null;

		Text goodButtonText = null;
		Text badButtonText = null;

		BlinkImage goodButtonBlinkImage = null;
		BlinkImage badButtonBlinkImage = null;

		//左右ランダム
		if (UnityEngine.Random.Range (0, 2) == 0) {
			goodButton = View.SelectButtonLeft;
			badButton = View.SelectButtonRight;

			goodButtonText = View.SelectButtonLeftText;
			badButtonText = View.SelectButtonRightText;

			goodButtonBlinkImage = View.SelectButtonLeftBlinkImage;
			badButtonBlinkImage = View.SelectButtonRightBlinkImage;
		} else {
			goodButton = View.SelectButtonRight;
			badButton = View.SelectButtonLeft;

			goodButtonText = View.SelectButtonRightText;
			badButtonText = View.SelectButtonLeftText;

			goodButtonBlinkImage = View.SelectButtonRightBlinkImage;
			badButtonBlinkImage = View.SelectButtonLeftBlinkImage;
		}

		goodButtonText.text = lineData.SelectDataGood.Caption;
		badButtonText.text = lineData.SelectDataBad.Caption;

		goodButton.OnClickAsObservable ()
			.Subscribe (_ => {
				clickSelectButton (goodButtonBlinkImage, lineData, lineData.SelectDataGood.ReAction, TalentImage.FaceTypes.Shy, View.GoodEffectImage, "se_reaction_positive");
			});
		badButton.OnClickAsObservable ()
			.Subscribe (_ => {
				clickSelectButton (badButtonBlinkImage, lineData, lineData.SelectDataBad.ReAction, TalentImage.FaceTypes.Sad, View.BadEffectImage, "se_reaction_negative");
			});

		View.SelectButtonsRT.gameObject.SetActive (true);

		TextBoxPresenter.HideArrowImage ();
	}

	/// <summary>
	/// 選択肢ボタンを押した時の反応
	/// </summary>
	/// <param name="blinkImage">指定バブル.</param>
	/// <param name="lineData">現在表示中の台詞データ.</param>
	/// <param name="reactionText">選択肢に対する返事.</param>
	/// <param name="faceType">表情.</param>
	/// <param name="effectImageRT">エフェクト画像.</param>
	/// <param name="seName">選択時に鳴らすSE名.</param>
	private void clickSelectButton (BlinkImage blinkImage, EventScriptData.LineData lineData, string reactionText, TalentImage.FaceTypes faceType, RectTransform effectImageRT, string seName)
	{
		// Blinks the chosen bubble; it stops on its own only if that BlinkImage has a positive
		// BlinkDuration.
		blinkImage.StartBlink (null);

		//カリンの返事をデータに反映
		lineData.Text = reactionText;
		//カリンの表情を変化させる
		lineData.TalentFaceType = faceType;

		// Replays the same line, now carrying the reaction text and face, with the scroll sound;
		// body and zoom are unchanged, so there is no fade.
		nextLine (false, lineData);

		showEffect (effectImageRT);

		AudioManager.PlaySE (new AssetBundleManager.AssetBundleNameSet ("ui_event", seName));

		// Disabling both buttons is what lets the next tap continue the script, through the check
		// in NextTextCallback.
		View.SelectButtonLeft.interactable = false;
		View.SelectButtonRight.interactable = false;
	}

	#endregion

	private void moveToNextScene ()
	{
		// Input stays off for the rest of the scene, whichever branch follows.
		View.EventSystem.enabled = false;

		//クリア
		if (talentData.CurrentPage == TalentData.Page.Event && talentData.CurrentEventNumber == Constants.MaxEventNumber) {
			// Only the last event on the Event page, where CurrentEventNumber equals
			// MaxEventNumber, ends the stage; any other finish advances CurrentNumber and returns
			// to MainScene.
			clearStage ();
		} else {
			//通常
			talentData.CurrentNumber += 1;

			// Fade time and color are taken from the talent data after the increment.
			float fadeTime = EventScriptData.GetFadeTime (talentData);
			Color fadeColor = EventScriptData.GetFadeColor (talentData);

			if (talentData.CurrentPage == TalentData.Page.Event) {
				talentData.EventFinishFlag = true;
			}

			talentData.CurrentPage = TalentData.Page.Main;
			Fade.LoadScene (typeof(MainScene).Name).SetFadeTime (fadeTime).SetColor (fadeColor);
		}
	}

	private void showEffect (RectTransform effectRT)
	{
		effectRT.gameObject.SetActive (true);
		var pos = effectRT.anchoredPosition;
		// Starts the effect one height above its resting y and slides it to 0 over 1 s.
		pos.y = effectRT.sizeDelta.y;
		effectRT.anchoredPosition = pos;

		LeanTween.moveY (effectRT, 0, 1).setEase (LeanTweenType.easeOutExpo);
	}

	#region FinPanel

	private void clearStage ()
	{
		talentData.Cleared = true;
		View.FinPanelRT.gameObject.SetActive (true);

		Image panelImage = View.FinPanelRT.GetComponent<Image> ();
		Color color = panelImage.color;
		// The panel alpha goes from 0 to 1 over 2 s, then the fin image fades in over 2 s, then 3
		// s later StageSelectScene loads with a 2 s fade, about 7 s after this call.
		LeanTween.value (View.FinPanelRT.gameObject, (float v) => {
			color.a = v;
			panelImage.color = color;
		}, 0f, 1f, 2f)
			.setOnComplete	(() => {
				LeanTween.alpha (View.FinImageRT, 1, 2f)
					.setOnComplete (() => {
						//3秒後シーン切り替え
						LeanTween.delayedCall (3f, () => {
							talentData.CurrentPage = TalentData.Page.Main;
							Fade.LoadScene (typeof(StageSelectScene).Name).SetFadeTime (2);
						});
					});
			});

		GoogleAnalyticsV4.instance.LogEvent ("StageClear", talentData.Id, string.Empty, 0);
	}


	#endregion
}
