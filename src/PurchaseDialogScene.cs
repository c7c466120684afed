/*
 * Dialog that lists fever-ticket packs and rebuilds its rows after each purchase. The constructor
 * fixes the table of packs. Awake hides the ad banner and builds the rows. Start wires the close
 * button and calls UpdateItems, which shows the owned-ticket total and rebuilds the rows again.
 * OnDestroy loads the banner back. Each pack becomes one PurchaceItem row that offers its DC
 * product until that product has been bought. After that the row offers the normal product, or the
 * row is dropped if the pack has none. Purchase counts come from NumberOfPurchasedTicketDict.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PurchaseDialogScene : MonoBehaviour
{
	public PurchaseDialogView View;

	private List<ItemGroup> itemGroupList;

	/// <summary>
	/// One pack: an optional normal product, an optional DC product, a display name and a ticket
	/// count.
	/// </summary>
	private class ItemGroup
	{
		public string ProductId;
		public string DCProductId;
		public string ProductName;
		public int Number;
		public bool IsDcOnly;
		public bool HasDcProduct;

		public ItemGroup(string productId, string dcProductId, string productName, int number)
		{
			this.ProductId = productId;
			this.DCProductId = dcProductId;
			this.ProductName = productName;
			// True only for a pack with a DC product but no normal one, as in the 2-ticket entry.
			this.IsDcOnly = string.IsNullOrEmpty(productId) && !string.IsNullOrEmpty(dcProductId);
			this.HasDcProduct = !string.IsNullOrEmpty(dcProductId);
			this.Number = number;
		}
	}

	public PurchaseDialogScene()
	{
		// Filled in the constructor so the table exists before Awake's first rebuild.
		var itemSettings = new List<ItemGroup>();
		itemSettings.Add(new ItemGroup("jp.garlaren.idolgetter.feverticket1", null, "フィーバーチケット", 1));
		itemSettings.Add(new ItemGroup(null, "jp.garlaren.idolgetter.feverticket2dc", "フィーバーチケット", 2));
		itemSettings.Add(new ItemGroup("jp.garlaren.idolgetter.feverticket5", "jp.garlaren.idolgetter.feverticket5dc", "フィーバーチケット", 5));
		itemSettings.Add(new ItemGroup("jp.garlaren.idolgetter.feverticket12", "jp.garlaren.idolgetter.feverticket12dc", "フィーバーチケット", 12));
		itemSettings.Add(new ItemGroup("jp.garlaren.idolgetter.feverticket30", "jp.garlaren.idolgetter.feverticket30dc", "フィーバーチケット", 30));
		this.itemGroupList = itemSettings;
		
	}

	void Awake()
	{
		AdSwitcher.Banner.Hide();
		this.initItemList();
	}

	void OnDestroy()
	{
		AdSwitcher.Banner.Load(true);
	}

	// Use this for initialization
	void Start ()
	{
		this.View.CloseButton.OnClickAsObservable().Subscribe(_ => 
		{
			SceneManager.UnloadSceneAsync(this.GetType().Name);
		});

		UpdateItems();
	}

	public void UpdateItems()
	{
		var feverTicketPurchaseNumber = DataSerializer.GetData(DataKeys.NumberOfFeverTicketPurchase.ToString(), 0);
		var feverTicketFreeNumber = DataSerializer.GetData(DataKeys.NumberOfFeverTicketFree.ToString(), 0);
		// The shown total is bought plus free tickets, each read with a default of 0.
		View.HasTicketText.text = (feverTicketPurchaseNumber + feverTicketFreeNumber).ToString();
		this.initItemList();
	}

	public void ShowIndicator()
	{
		View.IndicatorPanel.SetActive(true);
	}

	public void HideIndicator()
	{
		View.IndicatorPanel.SetActive(false);
	}

	private void initItemList()
	{
		var ticketRowPrefab = Resources.Load<GameObject>("Prefabs/Scenes/PurchaseDialogScene/TicketRow");
		var ticketRowHeight = ticketRowPrefab.GetComponent<RectTransform>().sizeDelta.y;

		float currentY = 0;
		var itemCount = 0;
		// Old rows are removed first, since each rebuild recreates every row from the table.
		foreach (Transform n in View.ItemListRT.transform)
		{
			GameObject.Destroy(n.gameObject);
		}
		foreach (var item in this.itemGroupList)
		{
			// A DC-only pack disappears once its single product has been bought.
			if (item.IsDcOnly && this.isPurchased(item.DCProductId))
			{
				continue;
			}

			var g = GameObject.Instantiate(ticketRowPrefab);
			var rt = g.GetComponent<RectTransform>();
			rt.SetParent(View.ItemListRT);
			rt.localScale = Vector3.one;
			rt.offsetMin = new Vector2(100, 0);
			rt.offsetMax = new Vector2(-100, ticketRowHeight);
			// The anchored Y is set after the offsets so the row sits at currentY.
			var pos = rt.anchoredPosition;
			pos.y = currentY;
			rt.anchoredPosition = pos;

			var purchaceItem = g.GetComponent<PurchaceItem>();
			var productId = item.ProductId;
			var productName = item.ProductName;
			var hasDC = false;
			// The DC product is offered while unbought. For example, the 5-ticket pack shows its
			// DC id until a purchase of it is recorded, then switches to the plain id without the
			// discount look.
			if (item.HasDcProduct && !this.isPurchased(item.DCProductId))
			{
				productId = item.DCProductId;
				hasDC = true;
			}
			purchaceItem.Init(productId, productName, item.Number, hasDC);
			// Rows step down by their height plus a 2-unit gap, so 200-unit rows sit at 0, -202
			// and -404.
			currentY -= ticketRowHeight + 2;
			itemCount++;
		}

		// Five 200-unit rows give a list 1010 tall and a dialog 1198 wide by 2110 tall.
		var listHeight = (ticketRowHeight + 2) * itemCount;
		View.ItemListRT.sizeDelta = new Vector2(0, listHeight);
		View.DialogRT.sizeDelta = new Vector2(1198f, listHeight + 1100f);
	}

	private bool isPurchased(string productId)
	{
		var dict = DataSerializer.GetData<Dictionary<string, int>>(DataKeys.NumberOfPurchasedTicketDict.ToString());
		// A missing dictionary or id counts as not bought; otherwise any count above zero counts
		// as bought.
		if (dict == null || !dict.ContainsKey(productId))
		{
			return false;
		}
		return dict[productId] > 0;
	}
}
