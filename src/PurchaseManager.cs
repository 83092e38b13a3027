/*
 * Runs in-app purchases through Unity IAP and a game server. Initialize registers every product of
 * the default catalog, with this object as store listener, and OnInitialized keeps the controller
 * that InitiatePurchase needs. ProcessPurchase leaves each purchase pending while a coroutine
 * sends the receipt's payload to the server and reloads currencies. Only after both succeed does
 * it confirm the purchase and report completion. Only the last pair of callbacks passed to
 * InitiatePurchase is kept, and it receives every later result.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager>, IStoreListener
{
    private IStoreController _controller;

    /// <summary>
    /// Replaced on each InitiatePurchase call, so overlapping purchases report to whichever caller
    /// started last.
    /// </summary>
    private UnityAction<Product> _onPurchaseCompleted;

    private UnityAction<Product, PurchaseFailureReason> _onPurchaseFailed;

    /// <summary>
    /// Shape read from product.receipt with JsonUtility; only Payload is used here, and it is
    /// itself a JSON string.
    /// </summary>
    [System.Serializable]
    public class Receipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    [System.Serializable]
    public class AndroidPayload
    {
        public string json;
        public string signature;
    }

    protected override void Awake()
    {
        base.Awake();

        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    /// <summary>
    /// Pending keeps the transaction open in the store until ConfirmPendingPurchase runs after
    /// server verification.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        StartCoroutine(ConfirmPengingPurchase(e.purchasedProduct));

        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        _onPurchaseFailed(product, reason);
    }

    public void Initialize()
    {
        var catalog = ProductCatalog.LoadDefaultCatalog();

        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);
        PopulateConfigurationBuilder(ref builder, catalog);
        // Initialization finishes later, through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void InitiatePurchase(string productID, UnityAction<Product> onPurchaseCompleted, UnityAction<Product, PurchaseFailureReason> onPurchaseFailed)
    {
        _onPurchaseCompleted = onPurchaseCompleted;
        _onPurchaseFailed = onPurchaseFailed;

        // Before OnInitialized the controller is null, so purchases fail at once with
        // PurchasingUnavailable and a null product.
        if (_controller == null)
        {
            SafeCallFailed(null, PurchaseFailureReason.PurchasingUnavailable);
            return;
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SafeCallFailed(null, PurchaseFailureReason.Unknown);
            return;
        }

        var product = _controller.products.WithID(productID);

        // product is null for an unknown ID; both cases report ProductUnavailable.
        if (product == null || !product.availableToPurchase)
        {
            SafeCallFailed(product, PurchaseFailureReason.ProductUnavailable);
            return;
        }

        try
        {
            // A started purchase ends later in ProcessPurchase or OnPurchaseFailed, not here.
            _controller.InitiatePurchase(product);
        }
        catch (System.Exception)
        {
            SafeCallFailed(product, PurchaseFailureReason.Unknown);
        }
    }

    private void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
    {
        foreach (var product in catalog.allProducts)
        {
            IDs iDs = null;
            // iDs stays null when the catalog entry lists no store-specific IDs; otherwise each
            // store name maps to its own ID.
            if (product.allStoreIDs.Count > 0)
            {
                iDs = new IDs();
                foreach (StoreID storeID in product.allStoreIDs)
                {
                    iDs.Add(storeID.id, storeID.store);
                }
            }
            builder.AddProduct(product.id, product.type, iDs);
        }
    }

    private IEnumerator ConfirmPengingPurchase(Product product)
    {
		var repository = SingletonMonoBehaviour<UserDataRepository>.Instance;

        var receipt = JsonUtility.FromJson<Receipt>(product.receipt);
        // The Payload string is parsed again to get the json and signature that go to
        // shops/callback together with the product ID.
        var payload = JsonUtility.FromJson<AndroidPayload>(receipt.Payload);
        var data = new Dictionary<string, string>();
        data["product_id"] = product.definition.id;
        data["json"] = payload.json;
        data["sign"] = payload.signature;
        var api = ObservableClient.Post<ShopCallbackResponse>("shops/callback", data);
        yield return api;
        if (api.HasError)
        {
            // The purchase is left pending and unconfirmed when the server request fails.
            SafeCallFailed(product, PurchaseFailureReason.Unknown);
            yield break;
        }
        //成功時にカレンシーを更新
        var currenciesApi = ObservableClient.Get<CurrencyResponse>("currencies");
        yield return currenciesApi;
        if (currenciesApi.HasError)
        {
            // A failed currency reload ends the coroutine without confirming the purchase or
            // calling either callback.
            yield break;
        }

		// Confirmation happens only after both requests have succeeded.
		_controller.ConfirmPendingPurchase(product);
		repository.currencies = currenciesApi.Result.Currencies;
		SafeCallCompleted(product);
	}

    private void SafeCallCompleted(Product product)
    {
        if (_onPurchaseCompleted != null)
        {
            _onPurchaseCompleted(product);
        }
    }

    private void SafeCallFailed(Product product, PurchaseFailureReason reason)
    {
        if (_onPurchaseFailed != null)
        {
            _onPurchaseFailed(product, reason);
        }
    }
}
