/*
 * Runs the main game screen. Start first sends the player to another scene when the saved talent
 * state requires it; otherwise it subscribes the UniRx streams, restores the saved model and
 * rebuilds its hearts. Tapping the heart button spends budget to spawn hearts, and touching a
 * heart raises the TV viewing percentage; crossing an achieve threshold or reaching the maximum
 * moves to the event scene. Budget recovers over wall-clock time through RemainingSec and
 * CurrentTicks. The shared stopTimer flag pauses the fever countdown, fever heart spawning and
 * interval ads while dialogs are open, and the model is saved on pause and on destroy.
 */
using MessagePack;
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using UniRx;
using UniRx.Triggers;
using UnityEngine.Timeline;

public class MainScene : MonoBehaviour
{
    /// <summary>
    /// Subscriptions to its reactive properties drive the view. restoreModelData copies saved data
    /// into this instance with CopyFrom after registerTriggers has subscribed, instead of
    /// reassigning the field.
    /// </summary>
    public MainModel Model = new MainModel();
    public MainView View;
    [SerializeField]
    TalentData talentData;

    /// <summary>
    /// Set only at the very end of Start. Until then the gauges snap to their width instead of
    /// tweening, and OnApplicationPause skips saving.
    /// </summary>
    bool initialized = false;

    /// <summary>
    /// These hold the full widths of the gauge bars, read from the layout in registerTriggers. A
    /// percentage maps linearly onto them.
    /// </summary>
    float budgetGageMax;
    float tvGageMax;
    /// <summary>
    /// Set by every dialog or sub-scene opener and cleared by its close callback. It gates only the
    /// Buffer-based streams, not budget recovery.
    /// </summary>
    bool stopTimer = false;

    int debugCorrectValue = 1;

    /// <summary>
    /// Counts the one-second buffers that pass every earlier filter of the interval-ad stream.
    /// Every user action resets it to 0, so an ad needs InterstitialAdIntervalSec such seconds
    /// without interaction.
    /// </summary>
    int tmpWaitTimeForAd = 0;

    /// <summary>
    /// These are TV viewing values; passing any of them on one heart touch opens the Achieve page
    /// (see isMoveAchieve).
    /// </summary>
    static int[] achieveThreshold = new int[] { 250, 500, 750 };

    string bgmName => Model.IsFever.Value ? "bgm_fever" : "bgm_game";

    void Start()
    {
        GoogleAnalyticsV4.instance.LogScreen(GetType().Name);

        talentData = TalentData.GetData(null);

        // The redirects below return before any trigger is registered, so initialized stays false
        // for this instance.
        if (talentData.Cleared)
        {
            SceneManager.LoadScene(typeof(StageSelectScene).Name);
            return;
        }
        // Event number 1 forces the Event page whatever page was saved, then leaves without a
        // fade.
        if (talentData.CurrentEventNumber == 1)
        {
            talentData.CurrentPage = TalentData.Page.Event;
            moveToEventScene(false);
            return;
        }

        if (talentData.CurrentPage != TalentData.Page.Main)
        {
            moveToEventScene(false);
            return;
        }

        // When this check fails, Start stops here: nothing is subscribed and the model is not
        // restored.
        if (!AssetBundleManager.CheckLoaded(GetType(), new[] { "ui_main", "ui_common", "talent_mini", TalentData.GetData(null).Id }))
            return;

        // Order matters here. registerTriggers reads the gauge widths and subscribes before
        // restoreModelData writes the model, so the restored values flow through the subscriptions
        // and, with initialized still false, set the gauges without tweening.
        initFeverParticlePosition();
        registerTriggers();

        restoreModelData();

        // ShowDialog reports whether the review dialog opened. If it did, the timers stay stopped
        // until its callback clears stopTimer.
        var isReviewDialogShowing = ReviewManager.ShowDialog(() => stopTimer = false);
        if (isReviewDialogShowing)
        {
            stopTimer = true;
        }
        else if (Model.EnableNativeAd && !Model.IsFever.Value && AdSwitcher.NativeDialogAd.IsLoaded())
        {
            AdDialogScene.Param = new AdDialogScene.Parameter()
            {
                Comment = Messages.AdDialogMessageChangeScene,
            };
            SceneManager.LoadScene(typeof(AdDialogScene).Name, LoadSceneMode.Additive);
            GoogleAnalyticsV4.instance.LogEvent("ShowAd", "ChangeScene");
        }
        // This is set only after the check above, so it affects the next time Start runs with the
        // saved model.
        Model.EnableNativeAd = true;

        // Converts the banner height plus a 10-pixel margin from screen pixels to canvas units.
        // For example, a 100 px banner on a 1920 px screen with a 1280-unit panel gives 110 ×
        // 1280/1920 ≈ 73.3, which lifts the panel's bottom edge.
        float offsetMaxY = (AdSwitcher.Banner.GetSize().y + 10) * (View.PanelRT.rect.height / AdSwitcher.Banner.GetScreenSize().y);
        View.PanelRT.offsetMin = new Vector2(0, offsetMaxY);

        AudioManager.PlayBGM(new AssetBundleManager.AssetBundleNameSet("ui_main", bgmName));
        AudioManager.PreLoad("ui_main", new[] { "se_swipe_heart", "se_appearance_heart" });

        initialized = true;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // This saves the same data as the destroy handler. The TV value also goes into talentData
        // because restoreModelData takes it from there, not from the saved model.
        if (pauseStatus && initialized)
        {
            talentData.TvViewingPercent = Model.TvViewingPercent.Value;
            DataSerializer.SetData(DataKeys.MainModel.ToString(), Model, true);
        }
    }

    void registerTriggers()
    {
        budgetGageMax = View.BudgetGageFrontRT.sizeDelta.x;
        tvGageMax = View.TvGageFrontRT.sizeDelta.x;
        // The TV bar starts empty. This comes after its full width is captured and before the
        // TvViewingPercent subscription sets its real width.
        View.TvGageFrontRT.sizeDelta = new Vector2(0, View.TvGageFrontRT.sizeDelta.y);

        this.OnDestroyAsObservable().Subscribe(_ =>
        {
            talentData.TvViewingPercent = Model.TvViewingPercent.Value;
            DataSerializer.SetData(DataKeys.MainModel.ToString(), Model, true);

            // Cancels every running LeanTween tween, including gauge and heart tweens targeting
            // objects of this scene.
            LeanTween.cancelAll();
        });

        // Budget recovery runs every frame while seconds remain, whatever stopTimer is.
        this.UpdateAsObservable().Where(_ => Model.RemainingSec.Value > 0).Subscribe(_ =>
        {
            if (DateTime.UtcNow.Ticks - Model.CurrentTicks.Value > TimeSpan.TicksPerSecond)
            {
                var ticks = DateTime.UtcNow.Ticks;
                // Only whole seconds count, and CurrentTicks jumps to now. For example, after 2.7
                // s the budget recovers 2 s and the other 0.7 s is dropped.
                var diffSec = (int)((ticks - Model.CurrentTicks.Value) / TimeSpan.TicksPerSecond);

                Model.RemainingSec.Value = Mathf.Max(0, Model.RemainingSec.Value - diffSec);

                // This write fires the BudgetPercent subscription when the value changes. That
                // subscription recomputes RemainingSec from the percentage and resets CurrentTicks
                // as well.
                Model.BudgetPercent.Value = Constants.PercentValueMax - Mathf.CeilToInt(Model.RemainingSec.Value / Constants.BudgetRecoverySec * Constants.BudgetReduceUnit);

                Model.CurrentTicks.Value = ticks;
            }
        });

        // Buffer emits once per second even while stopped. The filters after it just drop those
        // ticks, so the fever countdown pauses instead of catching up.
        this.UpdateAsObservable()
            .Buffer(TimeSpan.FromSeconds(1))
            .Where(_ => !stopTimer)
            .Where(_ => Model.FeverRemainingSec.Value > 0)
            .Subscribe(_ => Model.FeverRemainingSec.Value--);

        // During fever, createHeart() makes gold hearts, one per interval, until HeartLimit is
        // reached.
        this.UpdateAsObservable()
            .Buffer(TimeSpan.FromSeconds(Constants.CreateHeartIntarvalInFever))
            .Where(_ => !stopTimer)
            .Where(_ => Model.IsFever.Value && Model.NumberOfHeart.Value < Constants.HeartLimit)
            .Subscribe(_ => createHeart());

        this.UpdateAsObservable()
            .Buffer(TimeSpan.FromSeconds(1))
            .Where(_ => !stopTimer)
            .Where(_ => AdSwitcher.NativeDialogAd.IsLoaded())
            .Where(_ => !SceneManager.GetSceneByName(typeof(AdDialogScene).Name).isLoaded)
            .Where(_ => ++tmpWaitTimeForAd >= Constants.InterstitialAdIntervalSec)
            .Subscribe(_ =>
            {
                tmpWaitTimeForAd = 0;
                AdDialogScene.Param = new AdDialogScene.Parameter()
                {
                    Comment = Messages.AdDialogMessageWait,
                };
                SceneManager.LoadScene(typeof(AdDialogScene).Name, LoadSceneMode.Additive);
                GoogleAnalyticsV4.instance.LogEvent("ShowAd", "Interval");
            });

        View.StageChangeButton.OnClickAsObservable().Subscribe(_ => Fade.LoadScene(typeof(StageSelectScene).Name).SetFadeTime(0.5f));

        View.ShopButton.OnClickAsObservable().Subscribe(_ =>
        {
            stopTimer = true;

            SceneManager.LoadSceneAsync(typeof(PurchaseDialogScene).Name, LoadSceneMode.Additive)
                .AsObservable()
                .Subscribe(__ =>
                {
                    // The dialog is found after the additive load completes. The timer resumes
                    // when that dialog is destroyed.
                    FindObjectOfType<PurchaseDialogScene>().OnDestroyAsObservable().Subscribe(___ => stopTimer = false);
                });
        });

        // Every tap made while the budget is below one unit opens the recovery dialog. The
        // buffered subscription below sees the same taps.
        View.HeartButton.OnClickAsObservable().Where(_ => Model.BudgetPercent.Value < Constants.BudgetReduceUnit).Subscribe(_ =>
        {
            showRecoveryDialog(Messages.BudgetRecoveryEmptyTitle);
        });

        // Buffering HeartTapBuffer (2) taps groups them in pairs, so one heart is made for every two
        // taps. The budget check is made when the second tap of the pair arrives.
        View.HeartButton.OnClickAsObservable()
            .Buffer(Constants.HeartTapBuffer)
            .Where(_ => Model.BudgetPercent.Value >= Constants.BudgetReduceUnit)
            .Subscribe(_ =>
            {
                createHeart();
                // Clamping keeps the budget at 0 or above.
                Model.BudgetPercent.Value = Mathf.Max(Model.BudgetPercent.Value - Constants.BudgetReduceUnit, 0);
                AudioManager.PlaySE(new AssetBundleManager.AssetBundleNameSet("ui_main", "se_appearance_heart"));
                tmpWaitTimeForAd = 0;
            });

        View.FeverButton.OnClickAsObservable().Subscribe(_ =>
        {
            stopTimer = true;

            SceneManager.LoadSceneAsync(typeof(UseTicketDialogScene).Name, LoadSceneMode.Additive)
                .AsObservable()
                .Subscribe(__ =>
                {
                    var scene = FindObjectOfType<UseTicketDialogScene>();
                    // Using a ticket sets the fever seconds. The FeverRemainingSec subscription
                    // then turns IsFever on.
                    scene.SetUseTicketAction(() => Model.FeverRemainingSec.Value = Constants.FeverTimeDurationSec);
                    scene.OnDestroyAsObservable().Subscribe(___ => stopTimer = false);
                });
            tmpWaitTimeForAd = 0;
        });
        View.RecoveryButton.OnClickAsObservable().Subscribe(_ =>
        {
            showRecoveryDialog(Messages.BudgetRecoveryConfirmTitle);
        });

        View.RouletteButton.OnClickAsObservable().Subscribe(_ =>
        {
            stopTimer = true;
            RouletteScene.Param = new RouletteScene.Parameter()
            {
                Callback = () =>
                {
                    stopTimer = false;
                    View.EventSystem.enabled = true;
                    View.TalentMiniImage.StartAnimation();
                    AudioManager.PlayBGM(new AssetBundleManager.AssetBundleNameSet("ui_main", bgmName));
                },
            };
            SceneManager.LoadScene(typeof(RouletteScene).Name, LoadSceneMode.Additive);
            // Disabling this scene's EventSystem stops its UI from taking input while the roulette
            // is open. The callback restores input, animation, timers and the BGM for the current
            // fever state.
            View.EventSystem.enabled = false;
            View.TalentMiniImage.StopAnimation();
            tmpWaitTimeForAd = 0;
        });

        View.AlbumButton.OnClickAsObservable().Subscribe(_ =>
        {
            stopTimer = true;
            AlbumScene.Param = new AlbumScene.Parameter()
            {
                Callback = () =>
                {
                    stopTimer = false;
                    View.EventSystem.enabled = true;
                    View.TalentMiniImage.StartAnimation();
                    AudioManager.PlayBGM(new AssetBundleManager.AssetBundleNameSet("ui_main", bgmName));
                },
            };
            SceneManager.LoadScene(typeof(AlbumScene).Name, LoadSceneMode.Additive);
            // Works like the roulette button: input and animation pause here, and the callback
            // restores them.
            View.EventSystem.enabled = false;
            View.TalentMiniImage.StopAnimation();
            tmpWaitTimeForAd = 0;
        });

        Model.BudgetPercent.Subscribe(percent =>
        {
            // The label floors the fraction, so a budget at two thirds of the maximum shows 66%.
            View.BudgetValueText.text = Mathf.FloorToInt((1f * percent / Constants.PercentValueMax) * 100) + "%";

            // Cancelling first keeps an older tween from fighting the new target. After Start
            // finishes, the bar tweens over 0.5 s from its current width.
            LeanTween.cancel(View.BudgetGageFrontRT.gameObject);
            if (initialized)
                LeanTween.value(View.BudgetGageFrontRT.gameObject, x => View.BudgetGageFrontRT.sizeDelta = new Vector2(x, View.BudgetGageFrontRT.sizeDelta.y), View.BudgetGageFrontRT.sizeDelta.x, budgetGageMax * (1f * percent / Constants.PercentValueMax), 0.5f);
            else
                View.BudgetGageFrontRT.sizeDelta = new Vector2(budgetGageMax * (1f * percent / Constants.PercentValueMax), View.BudgetGageFrontRT.sizeDelta.y);

            // The recovery time grows linearly with the missing amount. For example, 30 units
            // below the maximum gives 3 × BudgetRecoverySec seconds. This is the inverse of the
            // formula in the recovery stream.
            Model.RemainingSec.Value = (int)((Constants.PercentValueMax - percent) * 0.1f * Constants.BudgetRecoverySec);
            Model.CurrentTicks.Value = DateTime.UtcNow.Ticks;

            if (percent >= Constants.PercentValueMax)
                View.RecoveryButton.interactable = false;
            else
                View.RecoveryButton.interactable = true;

        });

        // A ReactiveProperty sends its current value on subscribe, so this also runs once during
        // registerTriggers.
        Model.TvViewingPercent.Subscribe(percent =>
        {
            LeanTween.cancel(View.TvGageFrontRT.gameObject);
            if (initialized)
                LeanTween.value(View.TvGageFrontRT.gameObject, x => View.TvGageFrontRT.sizeDelta = new Vector2(x, View.TvGageFrontRT.sizeDelta.y), View.TvGageFrontRT.sizeDelta.x, tvGageMax * (1f * percent / Constants.PercentValueMax), 0.5f);
            else
                View.TvGageFrontRT.sizeDelta = new Vector2(tvGageMax * (1f * percent / Constants.PercentValueMax), View.TvGageFrontRT.sizeDelta.y);

            // Reaching the maximum switches the saved page to Event before leaving.
            // moveToEventScene also stops the timers.
            if (percent >= Constants.PercentValueMax)
            {
                talentData.CurrentPage = TalentData.Page.Event;
                moveToEventScene();
            }
        });

        Model.IsFever.Subscribe(isFever =>
        {
            View.FeverButton.interactable = !isFever;

            View.HeartButton.gameObject.SetActive(!isFever);
            View.FeverHeartRT.gameObject.SetActive(isFever);
            View.FeverTextImageRT.gameObject.SetActive(isFever);
            View.FeverLogoParticleGroupTR.gameObject.SetActive(isFever);
            View.FeverBGParticleTR.gameObject.SetActive(isFever);

            AudioManager.PlayBGM(new AssetBundleManager.AssetBundleNameSet("ui_main", bgmName));
        });

        Model.RemainingSec.Subscribe(sec =>
        {
            // Formats seconds as mm:ss; for example, 125 becomes "02:05".
            View.RecoveryTimeText.text = string.Format("{0:D2}:{1:D2}", sec / 60, sec % 60);
        });



        Model.FeverRemainingSec.Subscribe(sec =>
        {
            // IsFever follows the countdown: it turns on with a ticket and off when the seconds
            // reach 0.
            Model.IsFever.Value = sec > 0;
        });

        Model.NumberOfHeart.Subscribe(n =>
        {
            View.HeartButton.interactable = n < Constants.HeartLimit;
        });
    }

    void showRecoveryDialog(string title)
    {
        // Timers stop for the dialog. They resume through the dialog callback, or through the
        // ad-closed handler once a video was shown.
        stopTimer = true;

        if (AdSwitcher.Video.IsLoaded())
        {
            bool isShowVideo = false;
            DialogScene.Param = new DialogScene.Parameter()
            {
                TitleText = title,
                ContentText = Messages.BudgetRecoveryConfirmMessage,
                PositiveButtonText = Messages.BudgetRecoveryConfirmButtonCaption,
                DialogHeight = 1230,
                PositiveButtonAction = () =>
                {
                    AdSwitcher.Video.SetAdClosedHandler((adConfig, result, isSkipped) =>
                    {
                        // The budget becomes full whatever the result or skip state of the video.
                        Model.BudgetPercent.Value = Constants.PercentValueMax;
                        GoogleAnalyticsV4.instance.LogEvent("VideoClosed", adConfig.AdName, result.ToString() + "/" + isSkipped.ToString());

                        AudioManager.Mute = false;
                        stopTimer = false;
                    });

                    AdSwitcher.Video.Show();

                    AudioManager.Mute = true;
                    GoogleAnalyticsV4.instance.LogEvent("Video", "Budget");
                    // Marks that the video owns resuming the timer, so the dialog callback below
                    // leaves stopTimer set.
                    isShowVideo = true;
                },
                Callback = () =>
                {
                    if (!isShowVideo)
                        stopTimer = false;
                },
            };
            SceneManager.LoadScene(typeof(DialogScene).Name, LoadSceneMode.Additive);
        }
        else
        {
            DialogScene.Param = new DialogScene.Parameter()
            {
                TitleText = Messages.ShowMovieErrorTitle,
                ContentText = Messages.ShowMovieErrorMessage,
                DialogHeight = 1160,
                Callback = () => stopTimer = false,
            };
            SceneManager.LoadScene(typeof(DialogScene).Name, LoadSceneMode.Additive);
            // When no video is loaded, an error dialog appears instead, and the network
            // reachability is logged with the exception.
            GoogleAnalyticsV4.instance.LogException("VideoShowError : " + Application.internetReachability.ToString(), false);
        }

        tmpWaitTimeForAd = 0;
    }

    void createHeart()
    {
        // Fever decides the colour: gold hearts during fever, normal ones otherwise.
        createHeart(Model.IsFever.Value);
    }

    void createHeart(bool isGold)
    {
        Vector2 heartBGSize = View.HeartsRT.sizeDelta;
        // Picks a random point inside the hearts area, as an offset from its centre.
        Vector2 heartRandomPosition = new Vector2(
            UnityEngine.Random.Range(-heartBGSize.x / 2, heartBGSize.x / 2),
            UnityEngine.Random.Range(-heartBGSize.y / 2, heartBGSize.y / 2)
        );

        // The next number is the largest key plus 1, or 1 when empty. For example, keys {3, 7}
        // give 8. A removed highest number can be reused.
        long nextNumber = Model.HeartPositionDict.Keys.DefaultIfEmpty(0).Max() + 1;

        createHeart(nextNumber, heartRandomPosition, isGold, true);
    }

    /// <summary>
    /// Both new and restored hearts use this. Restored hearts keep their saved number and position
    /// and skip the pop-in.
    /// </summary>
    void createHeart(long number, Vector2 vec2, bool isGold, bool withAnimation)
    {

        GameObject prefab = null;
        if (isGold)
        {
            prefab = Resources.Load<GameObject>("Prefabs/Scenes/MainScene/Image_HeartFever");
        }
        else
        {
            prefab = Resources.Load<GameObject>("Prefabs/Scenes/MainScene/Image_HeartNormal");
        }

        var obj = Instantiate(prefab);
        var rt = obj.GetComponent<RectTransform>();
        rt.SetParent(View.HeartsRT);
        rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y, 0);
        // SetParent keeps the world transform by default, so the local depth and scale are reset
        // afterwards.
        rt.localScale = Vector2.one;

        var heart = obj.GetComponent<Heart>();
        heart.IsGold = isGold;
        heart.Number = number;

        rt.anchoredPosition = vec2;

        if (withAnimation)
        {
            // The heart pops in from zero scale over 0.3 s with an overshooting ease.
            rt.localScale = Vector2.zero;
            LeanTween.scale(rt, Vector2.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        }
        // The dictionary is saved with the model and rebuilds hearts on restore. During restore
        // this overwrites the same key, so the count is unchanged.
        Model.HeartPositionDict[heart.Number] = new MainModel.HeartInfo(vec2.x, vec2.y, heart.IsGold);
        Model.NumberOfHeart.Value = Model.HeartPositionDict.Count;

        heart.OnTouchOverObservable().Subscribe(h =>
        {
            var increaseValue = h.IsGold ? Constants.TvGageIncreaseUnitForGold : Constants.TvGageIncreaseUnit;
            var particlePath = h.IsGold
                ? "Prefabs/Scenes/MainScene/Particle_HeartFever"
                : "Prefabs/Scenes/MainScene/Particle_HeartNormal";

            var particlePrefab = Resources.Load<GameObject>(particlePath);
            var particle = Instantiate(particlePrefab);
            particle.transform.position = getWorldPositionFromCanvas(h.GetComponent<RectTransform>());

            // This must run before the addition below, because it compares the old value against
            // each threshold.
            var moveAchieve = isMoveAchieve(increaseValue);

            // This fires the TV subscription at once. At the maximum, that subscription already
            // starts the move to the Event page.
            Model.TvViewingPercent.Value += increaseValue;
            Model.HeartPositionDict.Remove(h.Number);
            Model.NumberOfHeart.Value = Model.HeartPositionDict.Count;
            Destroy(h.gameObject);
            // The particle object is destroyed after one second.
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ => Destroy(particle));

            if (moveAchieve)
            {
                talentData.CurrentPage = TalentData.Page.Achieve;
                moveToEventScene();
            }

            AudioManager.PlaySE(new AssetBundleManager.AssetBundleNameSet("ui_main", "se_swipe_heart"));

            tmpWaitTimeForAd = 0;
        });
    }

    /// <summary>
    /// Treats the heart's anchored position as an offset from the panel centre and turns it into a
    /// viewport fraction over the full canvas, including the banner area. For example, a 720×1200
    /// panel with offsetMin.y 80 maps (0,0) to (360/720, 680/1280) = (0.5, 0.531), placed at depth
    /// 10.
    /// </summary>
    Vector3 getWorldPositionFromCanvas(RectTransform rt)
    {
        Vector2 viewportPoint = rt.anchoredPosition;
        viewportPoint.y += View.PanelRT.offsetMin.y / 2;

        Vector2 canvasSize = new Vector2(View.PanelRT.rect.width, View.PanelRT.rect.height + View.PanelRT.offsetMin.y);
        viewportPoint.x += canvasSize.x * 0.5f;
        viewportPoint.y += canvasSize.y * 0.5f;

        Vector2 viewportSize = new Vector2(viewportPoint.x / canvasSize.x, viewportPoint.y / canvasSize.y);
        return Camera.main.ViewportToWorldPoint(new Vector3(viewportSize.x, viewportSize.y, 10));
    }

    /// <summary>
    /// Returns true when adding val moves the value from below a threshold to at or above it. For
    /// example, 240 + 20 crosses 250; 250 + 20 does not.
    /// </summary>
    bool isMoveAchieve(int val)
    {
        for (int i = 0; i < achieveThreshold.Length; i++)
            if (Model.TvViewingPercent.Value < achieveThreshold[i] && Model.TvViewingPercent.Value + val >= achieveThreshold[i])
                return true;
        return false;
    }

    void moveToEventScene(bool withFade = true)
    {
        // Without a fade the time is 0, but the colour still comes from the event data.
        var fadeTime = withFade ? EventScriptData.GetFadeTime(talentData) : 0;
        var fadeColor = EventScriptData.GetFadeColor(talentData);

        stopTimer = true;
        Fade.LoadScene(typeof(EventScene).Name)
            .SetFadeTime(fadeTime)
            .SetColor(fadeColor);
    }

    void restoreModelData()
    {
        if (DataSerializer.ExistsData(DataKeys.MainModel.ToString()))
        {
            var model = DataSerializer.GetData<MainModel>(DataKeys.MainModel.ToString());
            // The deserialized copy is disposed before its values are copied into the live Model.
            model.DisposeAll();

            // After a finished event, the TV value restarts at 0; otherwise it is taken from
            // talentData.
            if (talentData.EventFinishFlag)
                model.TvViewingPercent.Value = 0;
            else
                model.TvViewingPercent.Value = talentData.TvViewingPercent;

            Model.CopyFrom(model);
            // A copy of the keys is iterated because createHeart writes to HeartPositionDict for
            // each key, and writing to a Dictionary while enumerating it can invalidate the
            // enumerator.
            var keyList = new List<long>(Model.HeartPositionDict.Keys);
            foreach (var key in keyList)
            {
                var info = Model.HeartPositionDict[key];
                createHeart(key, info.ToVector2(), info.isGold, false);
            }
        }
        // The flag is cleared even when no saved model exists.
        talentData.EventFinishFlag = false;
    }
    
    void initFeverParticlePosition()
    {
        float canvasHeight = View.PanelRT.rect.height;
        // This is the distance from the canvas top to the fever text image, found by adding the
        // body panel's top offset and the image's offset.
        float feverTextImageAnchorY = Mathf.Abs(View.BodyPanelRT.offsetMax.y) + Mathf.Abs(View.FeverTextImageRT.anchoredPosition.y);

        // Viewport heights, measured from the bottom, at 30% and 70% down the text image.
        float per1 =
            (canvasHeight - (feverTextImageAnchorY + View.FeverTextImageRT.sizeDelta.y * 0.3f)) / canvasHeight;
        float per2 =
            (canvasHeight - (feverTextImageAnchorY + View.FeverTextImageRT.sizeDelta.y * 0.7f)) / canvasHeight;

        int i = 1;
        foreach (var particle in View.FeverLogoParticleTRs)
        {
            // Particles sit at x = 0.2 × i. The 2nd and 3rd use the higher row and the others the
            // lower one; for example, four particles sit at x 0.2, 0.4, 0.6 and 0.8.
            var py = i >= 2 && i <= 3 ? per1 : per2;
            // The viewport depth is the negated camera z. Each particle then turns to face the
            // camera.
            var pos = new Vector3(0.2f * i, py, Camera.main.transform.localPosition.z * -1);
            particle.localPosition = Camera.main.ViewportToWorldPoint(pos);
            particle.transform.LookAt(Camera.main.transform);
            i++;
        }
    }
}
