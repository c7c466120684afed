/// <summary>
/// Holds the Japanese titles, messages and button captions for the game's dialogs: budget recovery,
/// stage selection, video playback errors, roulette results, ad dialogs, the album's secret photo,
/// and the review request with its ticket reward. The line breaks set where each message wraps in
/// its dialog, and size tags are rich-text markup that enlarges or shrinks part of a line.
/// StageSelectConfirmMessage is a format string that takes the stage description as {0} and the
/// name as {1}, in the order StageButton passes them. RoulettePhotoMessage pads the photo number to
/// two digits, so 3 shows as 03.
/// </summary>
public static class Messages
{
	public const string BudgetRecoveryConfirmTitle = "予算回復";

	public const string BudgetRecoveryEmptyTitle = "予算がありません";

	public const string BudgetRecoveryConfirmMessage = "動画をみることで\n予算が全回復します";

	public const string BudgetRecoveryConfirmButtonCaption = "回復する";


	public const string StageSelectConfirmTitle = "ステージ選択";

	public const string StageSelectConfirmMessage = "{0}\n<size=\"80\">「{1}」</size>\nをプレイしますか？\n※現在プレイしているステージデータは保存されます";

	public const string StageSelectButtonCaption = "決定";


	public const string ShowMovieErrorTitle = "動画が再生できません";

	public const string ShowMovieErrorMessage = "ネットワークに接続されて\nいるかをご確認ください\n接続されている場合、\n時間をおいてお試しください";


	public const string RoulettePhotoMessage = "No.{0:D2} がアルバムに追加されました";

	public const string RouletteTicketMessage = "フィーバーチケットを手に入れました";

	public const string RouletteRecoveryFullMessage = "予算が全回復しました";

	public const string RouletteRecoveryHalfMessage = "予算が50％回復しました";


	public const string AdDialogMessageWait = "予算が回復するまで\n遊んでみたらどうかな？";

	public const string AdDialogMessageChangeScene = "私のオススメなんだけど、\nみてくれないかな？";


	public const string AlbumSecretPhotoTitle = "シークレット自撮り";
	
	public const string AlbumSecretPhotoMessage = "この画像はまだ解放されていません\nルーレットを回すことで入手できます";

	public const string AlbumSecretPhotoButtonCaption = "ルーレットへ";


    public const string ReviewDialogTitle = "レビューのお願い";

    public const string ReviewDialogMessage = "今後も良いアプリをお届けするため、\nレビューにご協力ください。\n5つ星をつけて頂いた方には、\nフィーバーチケット1枚プレゼント！";

    public const string ReviewDialogButtonCaption = "評価する";


    public const string ReviewIncentiveDialogTitle = "チケットプレゼント";

    public const string ReviewIncentiveDialogMessage = "フィーバーチケットが\n1枚追加されました";
    
}
