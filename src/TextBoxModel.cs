using UniRx;

/// <summary>
/// TextBoxPresenter が持つデータクラス
/// <see cref="TextBoxPresenter.Model"/> として保持されている
/// </summary>
public class TextBoxModel {
  // 表示中の文字位置（このインデックスまで表示しているの意味）
  public IntReactiveProperty TextCharIndex = new IntReactiveProperty (0);
  // 表示しているテキスト
  // 更新されるテキストが上書きされる
  public StringReactiveProperty Text = new StringReactiveProperty (string.Empty);
  // 表示する文字列
  // TextCharIndex が変更されるたび、以下を行うことで更新される
  // Text から、 TextCharIndexの数だけ文字列を取得して、 TmpText に代入する
  public StringReactiveProperty TmpText = new StringReactiveProperty (string.Empty);
  // そのテキストが全部表示されていて、 TextBox が止まっているかどうか
  public BoolReactiveProperty IsWaiting = new BoolReactiveProperty ();
}
