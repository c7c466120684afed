// Stand-in for the store plug-in's API (UnityEngine.Purchasing): a billing service, not rebuilt.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider { }

	public enum ProductType { Consumable }
	public enum InitializationFailureReason { }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PaymentDeclined }

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// Every product gets the fixed price text ¥120, unlike Unity IAP, which takes prices
			// from the store.
			products.Add(new Product(new ProductDefinition(id, type), new ProductMetadata("¥120")));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore(listener, new ProductCollection(builder.products));
			// Always succeeds on a later frame and never calls OnInitializeFailed, unlike Unity
			// IAP, which can fail.
			StandInStore.Later(() => listener.OnInitialized(store, store));
		}
	}

	public class ProductDefinition
	{
		public string id { get; }
		/// <summary>
		/// Drops the type, unlike Unity IAP, which keeps it.
		/// </summary>
		public ProductDefinition(string id, ProductType type) => this.id = id;
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public ProductMetadata(string localizedPriceString) => this.localizedPriceString = localizedPriceString;
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public string receipt { get; }
		public string transactionID { get; }

		public Product(ProductDefinition definition, ProductMetadata metadata, string receipt = null, string transactionID = null)
		{
			this.definition = definition;
			this.metadata = metadata;
			this.receipt = receipt;
			this.transactionID = transactionID;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> all;
		public ProductCollection(List<Product> all) => this.all = all;
		public Product WithID(string id) => all.Find(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		public PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;
	}
}
