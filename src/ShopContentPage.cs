/*
 * Lists shop items and runs in-app purchases for them, with two buttons that open legal pages in
 * an embedded web view. OnPreShow requests the shop list using the birthday string stored by
 * ShopTopPage, and OnShowStart sizes the scroll view to it. Buy asks the server for a store
 * product id, then holds the input guard and loading indicator in _disposableCache.
 * PurchaseManager later calls back with success or failure; both callbacks release them and show a
 * result dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using UnityEngine.Purchasing;
using System.Collections;
using System.Collections.Generic;

public class ShopContentPage : PagePresenter, IRightNavigationParts, ILowerSubTitleParts, IBgEffect, IHelpParts
{
    #region SerializeField
    [SerializeField]
    private Button _notation;
    [SerializeField]
    private Button _display;
    [SerializeField]
    private InfiniteScrollEx _scroll;
    #endregion

    #region private
    /// <summary>
    /// Holds the guard and loading indicator across the store purchase. Each callback disposes it,
    /// and a new one is made for each Buy.
    /// </summary>
    private CompositeDisposable _disposableCache;
    /// <summary>
    /// Item of the purchase in progress, used for the revenue event on success. It is cleared after
    /// either callback and when the page is shown.
    /// </summary>
    private UserShopModel purchaseCompletedModel;

    [SerializeField]
    private GameObject _webviewProto;

    private void Start()
    {
        this._notation.OnClickAsObservable().Subscribe(_ =>
        {
            OpenWebView("http://game.example/webview/legal/tokutei.html");
        }).AddTo(this.gameObject);

        this._display.OnClickAsObservable().Subscribe(_ =>
        {
            OpenWebView("http://game.example/webview/legal/shikin.html");
        }).AddTo(this.gameObject);
    }

    private void OpenWebView(string url)
    {
        // Each open makes its own web view instance and guard. Closing destroys the instance and
        // releases that guard, and returning true lets the view close.
        GameObject webViewObject = GameObject.Instantiate(_webviewProto);

        var uwv = webViewObject.GetComponentInChildren<UniWebView>();
        var guard = GetGuardDisposable();
        uwv.OnShouldClose +=
            (view) =>
            {
                GameObject.Destroy(webViewObject);
                guard.Dispose();
                return true;
            };
        uwv.Load(url, false);
        uwv.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
    }

    /// <summary>
    /// This value is sent as the last path segment of the buy request.
    /// </summary>
    private int GetPlatformType()
    {
        return 2;
    }
    #endregion

    #region public
    public IEnumerator Buy(UserShopModel model)
    {
        this.purchaseCompletedModel = model;

        var productId = string.Empty;

        using (this.GetGuardDisposable())
        {
            // The server reply's Shops field is used as the store product id. On error, the using
            // block releases the guard and no purchase starts.
            var api = ObservableClient.Get<ShopBuyResponse>(string.Format("shops/buy/{0}/{1}", model.Id, GetPlatformType()));
            yield return api;
            yield return ObservableClient.DialogHandler<ShopBuyResponse>(api);
            if (api.HasError)
            {
                yield break;
            }
            productId = api.Result.Shops;
        }

        this._disposableCache = new CompositeDisposable();
        this._disposableCache.Add(this.GetGuardDisposable());
        this._disposableCache.Add(SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable());
        // Returns before the purchase ends; the guard and loading indicator stay active until one
        // of the two callbacks runs.
        SingletonMonoBehaviour<PurchaseManager>.Instance.InitiatePurchase(productId, this.OnPurchaseCompleted, this.OnPurchaseFailed);
    }

    private void OnPurchaseCompleted(Product product)
    {
        this._disposableCache.Dispose();

        StartCoroutine(DialogHandler("購入が完了しました。"));

        // Without a stored model, the dialog is still shown but no revenue event is sent.
        if (purchaseCompletedModel == null)
        {
            return;
        }

        // Revenue is the model's price as text, sent with a fixed currency code.
        AppsflyerSettings.Purchase(new Dictionary<string, string>()
        {
            { AFInAppEvents.REVENUE, purchaseCompletedModel.Price.ToString() },
            { AFInAppEvents.CURRENCY, "JPY" },
        });

        purchaseCompletedModel = null;
    }

    private void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        this._disposableCache.Dispose();
        StartCoroutine(DialogHandler("購入に失敗しました。"));
        purchaseCompletedModel = null;
    }

    private IEnumerator DialogHandler(string message)
    {
        var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Single, new SingleDialogData() { text = message });
        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    override public IEnumerator OnPreShow()
    {
        // Empty if no birthday has been stored yet, in which case the request path ends in a bare
        // slash.
        var birthbayString = PlayerPrefs.GetString("prefix_playerprefs_birthday", string.Empty);

        var api = ObservableClient.Get<ShopResponse>(string.Format("shops/{0}", birthbayString), true);
        yield return api;
        SingletonMonoBehaviour<UserDataRepository>.Instance.shops = api.Result.Shops;
    }

    override protected void OnShowStart()
    {
        base.OnShowStart();
        // Clears any model left from an earlier purchase, so a callback arriving later finds null
        // and sends no revenue event.
        purchaseCompletedModel = null;
        this._scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.shops.Length);
        this._scroll.ResetNormalizedPosition();
    }
    #endregion

    #region IRightNavigationParts
    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Shop");
    }
    #endregion

    #region IHelpParts
    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://game.example/webview/help/shop.html#sub01");
    }
    #endregion

    #region ILowerSubTitleParts
    string ILowerSubTitleParts.GetSubTitle()
    {
        return "夜光石購入";
    }
    #endregion

    #region IBgEffect
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Blue;
    }
    #endregion
}
