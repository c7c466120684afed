/*
 * Sets up Unity IAP with eight consumable fever-ticket products, relays the store's callbacks, and
 * credits bought tickets to saved data. The constructor registers the products and starts
 * initialization. OnInitialized then stores the controller that OnPurchaseClicked and GetMetadata
 * rely on, so those calls depend on initialization having finished. OnPurchaseClicked keeps a
 * single callback, and ProcessPurchase validates the receipt, adds tickets through increaseItem
 * and reports the outcome to that callback. Ticket totals and per-product purchase counts are read
 * and written through DataSerializer under DataKeys entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/**
 * Purchasing.
 * @see http://docs.unity3d.com/ja/current/Manual/UnityIAPMonoBehaviour.html
 */
public class IAPManager : IStoreListener
{
    /// <summary>
    /// IAPの商品IDはここにまとめて記載
    /// 記述を間違えるのを防ぐために単語にする
    /// (プロダクトID)jp.garlaren.idolgetter.項目名
    /// 項目名はスネークケース(下線 _ 区切り)
    /// 数字始まり禁止
    /// ローカライズは出来ない
    /// </summary>
    public static class IDs
    {
        /// <summary>
        /// Each ID is used in three places: it is registered with the builder, matched in
        /// increaseItem's switch, and passed by callers to OnPurchaseClicked. An ID with no switch
        /// case is logged and reported as a failed purchase.
        /// </summary>
        public const string FeverTicket_1 = "jp.garlaren.idolgetter.feverticket1";
        public const string FeverTicket_5 = "jp.garlaren.idolgetter.feverticket5";
        public const string FeverTicket_12 = "jp.garlaren.idolgetter.feverticket12";
        public const string FeverTicket_30 = "jp.garlaren.idolgetter.feverticket30";

        /// <summary>
        /// DC(double content)
        /// </summary>
        public const string FeverTicket_2_DC = "jp.garlaren.idolgetter.feverticket2dc";
        /// <summary>
        /// DC(double content)
        /// </summary>
        public const string FeverTicket_5_DC = "jp.garlaren.idolgetter.feverticket5dc";
        /// <summary>
        /// DC(double content)
        /// </summary>
        public const string FeverTicket_12_DC = "jp.garlaren.idolgetter.feverticket12dc";
        /// <summary>
        /// DC(double content)
        /// </summary>
        public const string FeverTicket_30_DC = "jp.garlaren.idolgetter.feverticket30dc";
    }

    /// <summary>
    /// Set only by Initialize and null before that.
    /// </summary>
    public static IAPManager Instance;

    /// <summary>
    /// Null until the store reports success through OnInitialized.
    /// </summary>
    IStoreController controller;
    /// <summary>
    /// 購入後の挙動
    /// </summary>
    Action<string, bool> onPurchacedAction;
    /// <summary>
    /// キー：アイテムID　バリュー：購入回数
    /// </summary>
    static Dictionary<string, int> s_PurchasedItemIdDict;

    /**
     * コンストラクタ
     */
    public IAPManager()
    {
        // Products have to be added to this builder before UnityPurchasing.Initialize, because the
        // store is set up from the builder's product list.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(IDs.FeverTicket_1, ProductType.Consumable);
        builder.AddProduct(IDs.FeverTicket_5, ProductType.Consumable);
        builder.AddProduct(IDs.FeverTicket_12, ProductType.Consumable);
        builder.AddProduct(IDs.FeverTicket_30, ProductType.Consumable);

        builder.AddProduct(IDs.FeverTicket_2_DC, ProductType.Consumable);
        builder.AddProduct(IDs.FeverTicket_5_DC, ProductType.Consumable);
        builder.AddProduct(IDs.FeverTicket_12_DC, ProductType.Consumable);
        builder.AddProduct(IDs.FeverTicket_30_DC, ProductType.Consumable);

        // Passes this object as the listener, so OnInitialized or OnInitializeFailed is called
        // back later, after the constructor has returned.
        UnityPurchasing.Initialize(this, builder);
    }

    /*
     * 初期化
     */
    public static void Initialize()
    {
        // Each call builds a new manager and starts another initialization, replacing the previous
        // Instance.
        Instance = new IAPManager();
    }

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // From here on, purchases and metadata lookups can use the controller.
        this.controller = controller;
    }

    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    ///
    /// Note that this will not be called if Internet is unavailable; Unity IAP
    /// will attempt initialization until it becomes available.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    /// <summary>
    /// Called when a purchase completes.
    /// 
    /// May be called at any time after OnInitialized().
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // このブロックは最初に入れておくべし！！
        // **** レシート検証ブロック開始 ****
        if (!validationReceipt(e))
        {
            // A rejected receipt is reported as false to the waiting callback. The callback is
            // then cleared so a later purchase event cannot call it again.
            if (onPurchacedAction != null)
            {
                onPurchacedAction(e.purchasedProduct.definition.id, false);
                onPurchacedAction = null;
            }
            // Returning Complete on a bad receipt finishes the transaction without adding any
            // tickets, so the store does not deliver it again.
            return PurchaseProcessingResult.Complete;
        }
        // **** レシート検証ブロック終了 ****

        bool succeeded = increaseItem(e);

        // 購入後イベントの実行
        if (onPurchacedAction != null)
        {
            onPurchacedAction(e.purchasedProduct.definition.id, succeeded);
            onPurchacedAction = null;
        }

        // Pending is returned when saving failed, which leaves the transaction unfinished so the
        // store may deliver it again and increaseItem gets another attempt.
        return succeeded ? PurchaseProcessingResult.Complete : PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Called when a purchase fails.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // 購入後イベントの実行
        if (onPurchacedAction != null)
        {
            // Tells the waiting caller that this product was not bought.
            onPurchacedAction(i.definition.id, false);
        }

        // アナリティクスのログ
        GoogleAnalyticsV4.instance.LogException("IAP Purchase failed (" + p.ToString() + "), Transaction ID=" + i.transactionID, false);
    }

    /// <summary>
    /// ボタンが押された時に呼ばれるイベント
    /// </summary>
    /// <param name="productId">product id.</param>
    /// <param name="onPurchacedAction">購入後の挙動</param>
    public void OnPurchaseClicked(string productId, Action<string, bool> onPurchacedAction)
    {
        // Only one callback is held, so each click replaces any earlier one.
        this.onPurchacedAction = onPurchacedAction;

        // ここから通信が発生する
        controller.InitiatePurchase(productId);
    }

    /// <summary>
    /// そのIDの商品の情報を獲得する
    /// 
    /// @see http://docs-jp.unity3d.com/Documentation/ScriptReference/Purchasing.ProductMetadata.html
    /// @see http://docs-jp.unity3d.com/Documentation/ScriptReference/Purchasing.Product-metadata.html
    /// </summary>
    public ProductMetadata GetMetadata(string productId)
    {
        if (controller == null)
        {
            // 初期化前だと次の行が落ちるので
            return null;
        }

        // WithID searches the products registered in the constructor.
        return controller.products.WithID(productId).metadata;
    }

    /// <summary>
    /// レシートを検証する
    /// </summary>
    bool validationReceipt(PurchaseEventArgs e)
    {
        // Built from the embedded Google Play and Apple key data and the app's bundle identifier,
        // so a receipt issued for another app fails validation.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);

        try
        {
            // Apple/Androidのバリデータには Transaction ID と IDが入っている
            var result = validator.Validate(e.purchasedProduct.receipt);

            // Reaching this line means Validate did not throw, and that is the whole check.
            return true;
        }
        catch (IAPSecurityException exception)
        {
            // アナリティクスのログ
            GoogleAnalyticsV4.instance.LogException("IAP ReceiptError : " + exception.Message, false);
        }

        // Only IAPSecurityException is caught here; any other exception leaves this method and
        // ProcessPurchase.
        return false;
    }

    /**
     * 購入したアイテムを反映させる
     */
    bool increaseItem(PurchaseEventArgs e)
    {
        // 所持回数
        var purchasedNum = DataSerializer.GetData<Dictionary<string, int>>(DataKeys.NumberOfPurchasedTicketDict.ToString(), new Dictionary<string, int>());

        // チケット
        var ticketNum = DataSerializer.GetData<int>(DataKeys.NumberOfFeverTicketPurchase.ToString(), 0);
        // Stays zero only in the default branch, which returns before anything is saved.
        var addTicketNum = 0;

        // Normal and DC products of the same size add the same count, so FeverTicket_5_DC adds 5
        // just like FeverTicket_5. FeverTicket_2_DC is the only 2-ticket product.
        switch (e.purchasedProduct.definition.id)
        {
            // 1
            case IDs.FeverTicket_1:
                addTicketNum = 1;
                break;

            // 2
            case IDs.FeverTicket_2_DC:
                addTicketNum = 2;
                break;

            // 5
            case IDs.FeverTicket_5:
            case IDs.FeverTicket_5_DC:
                addTicketNum = 5;
                break;

            // 12
            case IDs.FeverTicket_12:
            case IDs.FeverTicket_12_DC:
                addTicketNum = 12;
                break;

            // 30
            case IDs.FeverTicket_30:
            case IDs.FeverTicket_30_DC:
                addTicketNum = 30;
                break;

            default:

                // アナリティクスのログ
                GoogleAnalyticsV4.instance.LogException("IAP Invalid ProductId : " + e.purchasedProduct.definition.id, false);

                return false;
        }

        // The ticket total is saved before the purchase history. If the history save throws, the
        // new total has already been stored even though false is returned.
        try
        {
            // データ記録
            DataSerializer.SetData(DataKeys.NumberOfFeverTicketPurchase.ToString(), ticketNum + addTicketNum, true);

            // 購入履歴
            var purchasedCount = purchasedNum.ContainsKey(e.purchasedProduct.definition.id) ? purchasedNum[e.purchasedProduct.definition.id] : 0;

            // Counts are kept per product ID; for example, a third purchase of FeverTicket_12
            // moves its count from 2 to 3.
            purchasedNum[e.purchasedProduct.definition.id] = purchasedCount + 1;

            DataSerializer.SetData(DataKeys.NumberOfPurchasedTicketDict.ToString(), purchasedNum, true);
        }
        catch (Exception exception)
        {
            // アナリティクスのログ
            GoogleAnalyticsV4.instance.LogException("IAP ItemError : " + exception.Message, false);

            return false;
        }

        // Reads the saved total back to confirm the write. With 7 tickets held and a 5-pack
        // bought, success means the stored value is now 12.
        return DataSerializer.GetData<int>(DataKeys.NumberOfFeverTicketPurchase.ToString()) == ticketNum + addTicketNum;
    }
}
