using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// TextBox の制御を行う
/// </summary>
public class TextBoxPresenter : MonoBehaviour {
  // 文字を表示する間隔
  const float textSpeed = 0.05f;

  // TextBox の View を .Inspector 上で指定
  public TextBoxView View;

  // TextBox の Model を保持
  public TextBoxModel Model = new TextBoxModel ();

  public Action NextTextCallback;

  // Use this for initialization
  void Start () {
    registerTriggers ();
  }


  /// <summary>
  /// Rx を使って各種のイベントを監視している処理
  /// 一定間隔で表示する文字数を進めたり、クリックされたらテキストを全部表示したり次のテキストへ進めたりしている
  /// </summary>
  void registerTriggers () {
    // Every 0.05 s the buffer emits once and the visible length grows by one character, so a
    // 40-character line takes about 2 seconds to type out.
    this.UpdateAsObservable ()
        // 文字を表示する間隔分、時間の経過を待つ
        .Buffer(TimeSpan.FromSeconds(textSpeed))
        .Where (_ => Model.Text.Value.Length > 0)
        .Where (_ => Model.TextCharIndex.Value <= Model.Text.Value.Length)
        .Subscribe (time => {
          Model.TextCharIndex.Value += 1;
        })
        ;

    // Each index change re-slices Text from the start; once the slice reaches the full length,
    // IsWaiting turns on and the arrow shows.
    Model.TextCharIndex
        .Where (_ => Model.Text.Value.Length > 0)
        .Where (idx => idx <= Model.Text.Value.Length)
        .Subscribe (idx => {
          // テキストを指定した長さだけ切り出して表示用のテキスト変数に代入する
          Model.TmpText.Value = Model.Text.Value.Substring (0, idx);
          if (Model.TmpText.Value.Length >= Model.Text.Value.Length) {
            Model.IsWaiting.Value = true;
          }
        });

    // Model の値をコンポーネントの TextComponent に連動させて表示する記述
    // TextBoxView は .inspector から設定して、そこに Text コンポーネントが直リンクされている
    Model.TmpText
      .SubscribeToText (View.MessageText);

    // IsWaiting のラムダ式の値を使用して、 MessageArrowImage の activeSelf を操作する
    Model.IsWaiting
      .Subscribe (waiting => View.MessageArrowImage.gameObject.SetActive (waiting));

    // クリック検知
    this.UpdateAsObservable ()
        .Where (_ => Input.GetMouseButtonDown (0))
        .Where (_ => Model.Text.Value.Length > 0)
        .Subscribe (_ => {
          // The first tap while typing jumps to the full text; only a tap after the text is
          // complete invokes NextTextCallback, which may be unset.
          if (Model.IsWaiting.Value) {
            if (NextTextCallback != null) {
              NextTextCallback ();
            }
          } else {
            // Setting the index to the full length lets the index subscription set IsWaiting, so
            // the arrow appears without waiting for the timer.
            Model.TextCharIndex.Value = Model.Text.Value.Length;
          }
        })
        ;
  }


  /// <summary>
  /// テキストの表示を初期化する
  /// </summary>
  public void ClearText () {
    View.NameText.text = string.Empty;
    View.MessageText.text = string.Empty;
    // Clearing Text to empty stops the timer, the index subscription and tap handling, because all
    // three require a non-empty Text.
    Model.Text.Value = string.Empty;
    Model.TextCharIndex.Value = 0;

    HideArrowImage ();
  }


  /// <summary>
  /// テキスト下部に表示される矢印画像を隠す
  /// </summary>
  public void HideArrowImage () {
    View.MessageArrowImage.gameObject.SetActive (false);
  }


  /// <summary>
  /// テキストを指定したものに変更して、最初から表示する
  /// </summary>
  /// <param name="name">Name.</param>
  /// <param name="text">Text.</param>
  /// <param name="noWait">If set to <c>true</c> no wait.</param>
  public void SetNewText (string name, string text, bool noWait = false) {
    View.NameText.text = name;
    // Text is assigned before the index is reset so the index subscription slices the new string
    // and not the old one.
    Model.Text.Value = text;
    Model.TextCharIndex.Value = 0;
    Model.IsWaiting.Value = false;

    // With noWait the whole text appears at once, but the arrow is hidden again after the index
    // subscription has shown it.
    if (noWait) {
      Model.TextCharIndex.Value = Model.Text.Value.Length;
      HideArrowImage ();
    }
  }
}


/// <summary>
/// TextBoxPresenter が持つ View クラス
/// <see cref="TextBoxPresenter.View"/> として保持されている。
/// また、[Serializable] の指定により .inspector から変更が可能になっている
/// </summary>
[Serializable]
public class TextBoxView {
  public Text NameText;
  public Text MessageText;

  public Image MessageArrowImage;
}
