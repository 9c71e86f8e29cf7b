// Stand-in for the Unity IAP billing library (UnityEngine.Purchasing): a local store that declines payment unless a test lets it pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum InitializationFailureReason { PurchasingUnavailable }

	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider { }

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }

		internal ProductDefinition(string id) { this.id = id; storeSpecificId = id; }
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Every product reports 0.99 in USD here, where Unity gives the price and currency the
		/// store sends.
		/// </summary>
		public decimal localizedPrice { get { return 0.99m; } }
		public string isoCurrencyCode { get { return "USD"; } }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		/// <summary>
		/// Always true here; in Unity the store decides this for each product.
		/// </summary>
		public bool availableToPurchase { get { return true; } }

		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); }
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }

		internal ProductCollection(Product[] all) { this.all = all; }

		public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id || p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> definitions = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// The product type is ignored here; only the id is kept.
			definitions.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static bool storePays;

		/// <summary>Test hook: true lets later purchases be paid (default false: every purchase is declined).</summary>
		public static void SetStorePays(bool pays) { storePays = pays; }

		/// <summary>Answers OnInitialized on a later frame with the builder's products.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener, builder.definitions.ConvertAll(d => new Product(d)).ToArray());
			Engine.Later(() => { if (listener != null) listener.OnInitialized(store, store); });
		}

		class Store : IStoreController, IExtensionProvider
		{
			IStoreListener listener;

			public ProductCollection products { get; private set; }

			public Store(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection(all); }

			/// <summary>Answers on a later frame: ProcessPurchase if the store pays, else OnPurchaseFailed.</summary>
			public void InitiatePurchase(Product product)
			{
				bool paid = storePays;
				Engine.Later(() =>
				{
					if (listener == null) return;
					if (paid) listener.ProcessPurchase(new PurchaseEventArgs(product));
					else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				});
			}
		}
	}
}
