/*
 * Tests the ticket shop, the purchase handling behind it and the roulette's prizes. The purchase
 * test drives Unity IAP with its own listener, collects the paid purchases, and then hands them
 * one by one to IAPManager's ProcessPurchase to see what each grants. The roulette tests either
 * read the prize from the result image or pick prizes from the scene's wheel by reflection and
 * fire their actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopRouletteTests : GameTest
{
	/// <summary>
	/// Text of a field inside the nth shop row, counted from 1.
	/// </summary>
	static string RowText (int n, string field) => Find ("TicketRow(Clone)/" + field, n).GetComponent<Text> ().text;

	/// <summary>
	/// A key that was never set reads as an empty dictionary.
	/// </summary>
	static Dictionary<string, T> Dict<T> (DataKeys key) => DataSerializer.GetData (key.ToString (), new Dictionary<string, T> ());

	static void OpenShop ()
	{
		BootToMain ();
		Tap ("ShopButton");
		Run (0.2f);
	}

	[Fact]
	public void ShopListsPacksDiscountFirstAlertsUnpaidAndAddsPaidTickets ()
	{
		OpenShop ();
		Assert.Equal ("フィーバーチケット 1枚", RowText (1, "productNameText"));
		Assert.Equal ("¥120", RowText (1, "priceStringText"));
		for (int n = 2; n <= 5; n++) {
			// Rows 2 to 5 share one prefix and can all be bought; a sixth row must not exist.
			Assert.StartsWith ("【初回限定】フィーバーチケット", RowText (n, "productNameText"));
			Assert.True (Find ("TicketRow(Clone)/purchaceButton", n).GetComponent<Button> ().interactable);
		}
		Assert.Null (Find ("TicketRow(Clone)", 6));
		// No paid purchase was prepared, so this one fails with an alert and grants nothing.
		Tap ("TicketRow(Clone)/purchaceButton", 3);
		Run (0.1f);
		Assert.Contains ("Alert: アイテム購入に失敗しました", Log);
		Assert.Equal (0, Count (DataKeys.NumberOfFeverTicketPurchase));
		// The next purchase goes through: row 3 grants 5 tickets, then reads without the prefix,
		// and the indicator panel is gone.
		StandInStore.PayNextPurchase ();
		Tap ("TicketRow(Clone)/purchaceButton", 3);
		Run (0.1f);
		Assert.Equal (5, Count (DataKeys.NumberOfFeverTicketPurchase));
		Assert.Equal ("5", TextOf ("HasTicketText"));
		Assert.Equal ("フィーバーチケット 5枚", RowText (3, "productNameText"));
		Assert.Equal ("ticket_icon", Find ("TicketRow(Clone)/iconImage", 3).GetComponent<AssetBundleImage> ().AssetName);
		Assert.Null (Find ("IndicatorPanel"));
	}

	[Fact]
	public void DiscountOnlyPackIsHiddenOnceBought ()
	{
		// One recorded purchase of FeverTicket_2_DC leaves that pack out, so the 5-ticket pack
		// with the prefix moves up to row 2 and only four rows remain.
		DataSerializer.SetData (DataKeys.NumberOfPurchasedTicketDict.ToString (), new Dictionary<string, int> { [IAPManager.IDs.FeverTicket_2_DC] = 1 });
		OpenShop ();
		Assert.Equal ("フィーバーチケット 1枚", RowText (1, "productNameText"));
		Assert.Equal ("【初回限定】フィーバーチケット 5枚", RowText (2, "productNameText"));
		Assert.Null (Find ("TicketRow(Clone)", 5));
	}

	/// <summary>
	/// Keeps the store controller and records each paid purchase, completing it without granting
	/// anything.
	/// </summary>
	class Listener : IStoreListener
	{
		public IStoreController Store;
		public List<PurchaseEventArgs> Paid = new List<PurchaseEventArgs> ();
		public void OnInitialized (IStoreController controller, IExtensionProvider extensions) => Store = controller;
		public void OnInitializeFailed (InitializationFailureReason error) { }
		public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e) { Paid.Add (e); return PurchaseProcessingResult.Complete; }
		public void OnPurchaseFailed (Product i, PurchaseFailureReason p) { }
	}

	[Fact]
	public void PurchasesGrantTicketsPerProductUnknownStaysPendingForgedReceiptGrantsNothing ()
	{
		// Paid purchases with receipts the store issued, held back from the game to hand over here.
		var ids = new[] { IAPManager.IDs.FeverTicket_1, IAPManager.IDs.FeverTicket_2_DC, IAPManager.IDs.FeverTicket_5, IAPManager.IDs.FeverTicket_5_DC,
			IAPManager.IDs.FeverTicket_12, IAPManager.IDs.FeverTicket_12_DC, IAPManager.IDs.FeverTicket_30, IAPManager.IDs.FeverTicket_30_DC, IAPManager.IDs.FeverTicket_1 + "00" };
		// Registers eight of the game's products plus one id made by appending to FeverTicket_1,
		// which IAPManager does not know.
		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		foreach (var id in ids)
			builder.AddProduct (id, ProductType.Consumable);
		var listener = new Listener ();
		UnityPurchasing.Initialize (listener, builder);
		Run (0.05f);
		foreach (var id in ids) {
			StandInStore.PayNextPurchase ();
			listener.Store.InitiatePurchase (id);
		}
		Run (0.05f);
		IAPManager.Initialize ();
		int total = 0;
		// Zip stops after eight purchases; they grant 1, 2, 5, 5, 12, 12, 30 and 30 tickets, so
		// the running total ends at 97.
		foreach (var (e, n) in listener.Paid.Zip (new[] { 1, 2, 5, 5, 12, 12, 30, 30 })) {
			Assert.Equal (PurchaseProcessingResult.Complete, IAPManager.Instance.ProcessPurchase (e));
			Assert.Equal (total += n, Count (DataKeys.NumberOfFeverTicketPurchase));
		}
		Assert.Equal (1, Dict<int> (DataKeys.NumberOfPurchasedTicketDict)[IAPManager.IDs.FeverTicket_5_DC]);
		// The ninth purchase, the unknown id, stays Pending; it neither grants tickets nor is
		// recorded.
		Assert.Equal (PurchaseProcessingResult.Pending, IAPManager.Instance.ProcessPurchase (listener.Paid[8]));
		Assert.Equal (total, Count (DataKeys.NumberOfFeverTicketPurchase));
		Assert.DoesNotContain (listener.Paid[8].purchasedProduct.definition.id, Dict<int> (DataKeys.NumberOfPurchasedTicketDict).Keys);
		// A product with a hand-made receipt: processing completes it but grants no tickets.
		var forged = new Product (new ProductDefinition (IAPManager.IDs.FeverTicket_30, ProductType.Consumable), new ProductMetadata ("¥120"), "{\"Store\":\"StandInStore\"}", "T1");
		Assert.Equal (PurchaseProcessingResult.Complete, IAPManager.Instance.ProcessPurchase (new PurchaseEventArgs (forged)));
		Assert.Equal (total, Count (DataKeys.NumberOfFeverTicketPurchase));
	}

	[Fact]
	public void RouletteSpinAfterTheVideoEndsOnAPrizeThatIsAppliedAndShown ()
	{
		var main = BootToMain ();
		main.Model.BudgetPercent.Value = 300;
		Tap ("RouletteButton");
		Run (1);
		Tap ("StartButton");
		// Nine seconds cover both the video and the spin.
		Run (9);
		Assert.Contains ("AdSwitcher: video closed", Log);
		Assert.NotNull (Find ("ResultPanelGO"));
		var photos = Dict<bool> (DataKeys.HasPhotosDict);
		// With no photo owned, the fallback keeps Substring valid; for example,
		// "photo007".Substring (6) gives "07".
		var photo = photos.Keys.SingleOrDefault () ?? "photo000";
		// For each result image: the budget after winning from 300, the photos owned, the result
		// text (null when none is shown) and the sound effect name.
		var prizes = new Dictionary<string, (int budget, int photos, string text, string se)> {
			["effect_1st"] = (300, 1, "No." + photo.Substring (6) + " がアルバムに追加されました", "hit"),
			["effect_2nd"] = (1000, 0, "予算が全回復しました", "hit"),
			["effect_3rd"] = (800, 0, "予算が50％回復しました", "hit"),
			["effect_onemore"] = (300, 0, null, "retry"),
			["effect_miss"] = (300, 0, null, "miss"),
		};
		var prize = prizes[Find ("ResultImage").GetComponent<AssetBundleImage> ().AssetName];
		Assert.Equal (prize.budget, main.Model.BudgetPercent.Value);
		Assert.Equal (prize.photos, photos.Count);
		Assert.Equal (prize.text, Find ("ResultText")?.GetComponent<Text> ().text);
		Assert.Contains ("SE: se_" + prize.se + "_roulette", Log);
	}

	// The slot is random: the prizes are taken from the wheel the scene builds and applied as a win would.
	static object[] Prizes (RouletteScene roulette) => ((Array)typeof(RouletteScene).GetMethod ("getRouletteItems", BindingFlags.NonPublic | BindingFlags.Instance).Invoke (roulette, null)).Cast<object> ().ToArray ();

	/// <summary>
	/// Calls the Action stored in the prize's public field of that name, such as StartAction or
	/// CloseAction.
	/// </summary>
	static void Win (object prize, string action) => ((Action)prize.GetType ().GetField (action).GetValue (prize)) ();

	[Fact]
	public void RoulettePhotoIsAnUnownedOneThenATicketOnceAllAreOwnedAndBudgetIsCappedAt1000 ()
	{
		// Photos 1 to 12 except 7 are owned, so the only unowned photo is photo007.
		DataSerializer.SetData (DataKeys.HasPhotosDict.ToString (), Enumerable.Range (1, 12).Where (i => i != 7).ToDictionary (i => $"photo{i:D3}", i => true));
		var main = BootToMain ();
		main.Model.BudgetPercent.Value = 700;
		Tap ("RouletteButton");
		Run (1);
		Assert.NotNull (Find ("RouletteItemTextPhotoGO"));
		var roulette = FindScene<RouletteScene> ();
		var prizes = Prizes (roulette);
		Win (prizes[0], "StartAction");
		Assert.True (Dict<bool> (DataKeys.HasPhotosDict).ContainsKey ("photo007"));
		// Starting from 700, this prize lands on the 1000 cap.
		Win (prizes[2], "StartAction");
		Assert.Equal (1000, main.Model.BudgetPercent.Value);
		// Closing rebuilds the wheel: with all twelve photos owned, the photo slot becomes a
		// ticket slot, which grants one free ticket.
		Win (prizes[0], "CloseAction");
		Run (Dt);
		Assert.Null (Find ("RouletteItemTextPhotoGO"));
		Assert.NotNull (Find ("RouletteItemTextTicketGO"));
		Win (Prizes (roulette)[0], "StartAction");
		Assert.Equal (1, Count (DataKeys.NumberOfFeverTicketFree));
		Assert.Equal (12, Dict<bool> (DataKeys.HasPhotosDict).Count);
	}
}
