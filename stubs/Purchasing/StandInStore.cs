// Stand-in for the store behind the store plug-in: a billing service, not rebuilt; purchases go unpaid unless a test pays.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
	public class StandInStore : IStoreController, IExtensionProvider
	{
		static bool payNext;
		static int transactions;
		// Receipts this store issued, with what they were issued for.
		internal static readonly Dictionary<string, StandInReceipt> Issued = new Dictionary<string, StandInReceipt>();

		readonly IStoreListener listener;

		public ProductCollection products { get; }

		internal StandInStore(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		// Test hook: the next InitiatePurchase is paid. Nothing else sets this.
		public static void PayNextPurchase() => payNext = true;

		public void InitiatePurchase(string productId)
		{
			var product = products.WithID(productId);
			var paid = payNext;
			payNext = false;
			if (!paid)
			{
				Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
				return;
			}
			var issued = new StandInReceipt(Application.bundleIdentifier, productId, "StandIn." + ++transactions);
			var receipt = JsonConvert.SerializeObject(new { Store = "StandInStore", BundleId = issued.bundleId, ProductId = productId, TransactionID = issued.transactionID });
			Issued[receipt] = issued;
			Later(() => listener.ProcessPurchase(new PurchaseEventArgs(new Product(product.definition, product.metadata, receipt, issued.transactionID))));
		}

		static Runner runner;

		internal static void Later(Action action)
		{
			if (runner == null)
			{
				var go = new GameObject("~Store");
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
			runner.pending.Add(action);
		}

		// Work queued during one frame runs in a later frame's Update.
		class Runner : MonoBehaviour
		{
			internal List<Action> pending = new List<Action>(), ready = new List<Action>();

			void Update()
			{
				var run = ready;
				ready = pending;
				pending = new List<Action>();
				foreach (var action in run) action();
			}
		}
	}
}
