/*
 * Wraps Unity IAP for three consumable rewards. The static constructor defines the catalog, Init
 * registers each id as a consumable and starts UnityPurchasing with the scene instance as
 * listener, and the listener callbacks store the controller and raise static events. A completed
 * purchase adds the reward's value to the matching Profile counter and reports it to analytics.
 */
using System;

using UnityEngine;
using UnityEngine.Purchasing;

public class ProductReward {

	public string id;
	public string title;
	public int value;
	public decimal price;
}

public class PurchaseManager: MonoBehaviour, IStoreListener {

	public delegate void EventHandler();
	public static event EventHandler OnInit;
	public static event EventHandler OnInitFail;

	public delegate void ProductEventHandler(Product product);
	public static event ProductEventHandler OnPurchase;
	public static event ProductEventHandler OnPurchaseFail;

	static PurchaseManager instance;
	static IStoreController _storeController;
	static IExtensionProvider _storeExtensionProvider;
	/// <summary>
	/// initInProgress and the controller together keep Init from running twice at once or after
	/// success; both callbacks clear the flag, so a failed init can be retried.
	/// </summary>
	static bool initInProgress;

	public static ProductReward[] consumableRewards;

	static PurchaseManager() {
		initInProgress = false;
		consumableRewards = new ProductReward[] {
			new ProductReward {
				id = "lforlogic_10skips",
				title = "10 Keys",
				price = 1,
				value = 10
			},
			new ProductReward {
				id = "lforlogic_10hints",
				title = "10 Hints",
				price = 1,
				value = 10
			},
			new ProductReward {
				id = "lforlogic_10times",
				title = "10 Minutes",
				price = 1,
				value = 10
			}
		};
	}

	// MonoBehaviour's methods

	void Start() {
		// The instance is stored before Init because Initialize passes it as the store listener.
		instance = this;
		if (_storeController == null) {
			Init();
		}
	}

	// Public methods

	public static void Init() {
		if (initInProgress || isInitialized) return;
		initInProgress = true;
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (var consumableReward in consumableRewards) {
			builder.AddProduct(consumableReward.id, ProductType.Consumable);
		}
		UnityPurchasing.Initialize(instance, builder);
	}

	public static bool isInitialized {
		get {
			return _storeController != null;
		}
	}

	public static Product[] products {
		get {
			// Before initialization the product list is empty rather than null.
			if (!isInitialized) return new Product[0];
			return _storeController.products.all;
		}
	}

	public static ProductReward GetReward(string id) {
		foreach (var consumableReward in consumableRewards) {
			if (string.Equals(id, consumableReward.id, StringComparison.Ordinal)) {
				return consumableReward;
			}
		}
		return null;
	}

	/// <summary>
	/// A purchase starts only after init and only for a known product that is available; otherwise
	/// the call does nothing.
	/// </summary>
	public static void BuyProduct(string productId) {
		if (isInitialized) {
			Product product = _storeController.products.WithID(productId);
			if (product != null && product.availableToPurchase) {
				_storeController.InitiatePurchase(product);
			}
		}
	}

	// IStoreListener's methods

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		initInProgress = false;
		_storeController = controller;
		_storeExtensionProvider = extensions;
		if (OnInit != null) OnInit();
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		initInProgress = false;
		if (OnInitFail != null) OnInitFail();
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		foreach (var consumableReward in consumableRewards) {
			// The reward is chosen by array position: entry 0 adds skips, 1 adds hints and 2 adds
			// times, each by its value of 10. Complete is returned for every product, matched or
			// not, so the store finishes the transaction.
			if (string.Equals(args.purchasedProduct.definition.id, consumableReward.id, StringComparison.Ordinal)) {
				if (args.purchasedProduct.definition.id == consumableRewards[0].id) {
					Profile.skipsCount += consumableReward.value;
					SendPurchaseStatistic(consumableRewards[0]);
				} else if (args.purchasedProduct.definition.id == consumableRewards[1].id) {
					Profile.hintsCount += consumableReward.value;
					SendPurchaseStatistic(consumableRewards[1]);
				} else if (args.purchasedProduct.definition.id == consumableRewards[2].id) {
					Profile.timesCount += consumableReward.value;
					SendPurchaseStatistic(consumableRewards[2]);
				}
				if (OnPurchase != null) {
					OnPurchase.Invoke(args.purchasedProduct);
				}
				break;
			}
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		if (OnPurchaseFail != null) {
			OnPurchaseFail.Invoke(product);
		}
	}

	// Other methods

	void SendPurchaseStatistic(ProductReward consumableReward) {
		// Each purchase is logged as successful, with its catalog price in USD, its title and its
		// id.
		Fabric.Answers.Answers.LogPurchase(consumableReward.price, "USD", true, consumableReward.title, null, consumableReward.id, null);
	}
}
