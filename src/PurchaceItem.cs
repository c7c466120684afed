/*
 * One purchasable ticket row in the purchase dialog. Init stores the product id and builds the
 * label, icon and count. The buy button stays disabled until IAPManager has price metadata for
 * that id. Start wires the button to show the dialog's indicator and request the purchase. When
 * IAPManager answers, the row alerts on failure, rebuilds the dialog's rows and hides the
 * indicator again.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PurchaceItem : MonoBehaviour
{
	private string productId;
	private string productName;
	[SerializeField]
	private Text productNameText;
	[SerializeField]
	private Text priceStringText;
	[SerializeField]
	private Button purchaceButton;
	[SerializeField]
	private AssetBundleImage iconImage;
	[SerializeField]
	private Text numberOfTicketText;

	public void Init(string productId, string productName, int number, bool discount = false)
	{
		this.productId = productId;
		numberOfTicketText.text = "x" + number;

		var iconImageAsset = "ticket_icon";
		// With discount set, the icon changes and a fixed prefix goes before the name. The count
		// is appended next, so name N with number 5 becomes the prefix, N, a space, 5 and the
		// count suffix.
		if (discount)
		{
			iconImageAsset = "ticket_icon_dc";
			productName = "【初回限定】" + productName;
		}
		iconImage.SetImage("ui_common", iconImageAsset, false);

		productName = productName + " " + number + "枚";
		this.productName = productName;

		refreshObjects();
	}

	// Use this for initialization
	void Start ()
	{
		// Looked up once, so a PurchaseDialogScene must already be loaded when the row starts.
		var purchaseDialogScene = FindObjectOfType<PurchaseDialogScene>();

		this.purchaceButton.OnClickAsObservable().Subscribe(_ => 
		{
			purchaseDialogScene.ShowIndicator();
			IAPManager.Instance.OnPurchaseClicked(this.productId, (productId, result) => 
			{
				if (!result)
				{
					Soltenix.Utils.NativeMessenger.ShowAlert("アイテム購入に失敗しました");
				}
				// UpdateItems destroys and recreates every row, this one included. Unity defers
				// Destroy to the end of the frame, so the calls after it still run on this object.
				purchaseDialogScene.UpdateItems();
				this.refreshObjects();
				purchaseDialogScene.HideIndicator();

				GoogleAnalyticsV4.instance.LogEvent("PurchaseItem", productId, string.Empty, 0);
			});
		});
	}

	private void refreshObjects()
	{
		// Disabled first so the row can't be tapped until displayPrice finds a price for the
		// product.
		this.purchaceButton.interactable = false;
		this.displayPrice();
	}

	private void displayPrice()
	{
		// Without a product id (before Init) nothing is shown and the button stays disabled.
		if (string.IsNullOrEmpty(this.productId))
		{
			return;
		}
		this.productNameText.text = this.productName;
		ProductMetadata metadata = IAPManager.Instance.GetMetadata (this.productId);
		if (metadata != null) 
		{
			this.priceStringText.text = metadata.localizedPriceString;
			this.purchaceButton.interactable = true;
		} 
		else 
		{
			// Metadata may not be loaded yet; this retries once a second with no limit until it
			// appears or the row is destroyed.
			Observable.Timer(TimeSpan.FromSeconds(1.0)).Subscribe(_ => 
			{
				this.displayPrice();	
			}).AddTo(this);
		}
	}
}
