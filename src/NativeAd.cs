/*
 * Shows a native ad panel only after both the ad and its image have arrived. Start hides the
 * object, registers a receive handler, then starts loading. A successful result loads the image,
 * fills the text and sprite, shows the panel and sends an impression, and clicks open the ad's
 * link.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NativeAd : MonoBehaviour
{
  [SerializeField]
  private Image image;

  [SerializeField]
  private Text text;

  // Use this for initialization
  void Start () {
    // 初期値は非表示
    gameObject.SetActive(false);

    // 広告を受け取ったらコールされるコールバック
    AdSwitcher.NativeAd.SetAdReceivedHandler((config, result) => {
      // 状態取得
      if (result) {
        // 広告取得出来たら、画像を読み込む
        AdSwitcher.NativeAd.LoadImage((getSprite) => {
          // いなかったら、画像読み込み中に破棄された
          if(this == null) return;

          var adData = AdSwitcher.NativeAd.GetAdData();
          text.text = "[PR] " + adData.shortText;
          image.sprite = getSprite;

          // 画像取得できたので表示
          gameObject.SetActive(true);

          // インプレッションの反応送信
          AdSwitcher.NativeAd.SendImpression();
        });
      }
    });

    // 広告読み込み開始
    AdSwitcher.NativeAd.Load();

    // クリック検知
    gameObject.AddComponent<ObservablePointerClickTrigger>()
      .OnPointerClickAsObservable()
      .Subscribe(_ => {
          AdSwitcher.NativeAd.OpenUrl();
      });
  }
}
