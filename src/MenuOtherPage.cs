/*
 * Menu page with buttons for legal and information pages and a purchase log. Link buttons open an
 * in-app web view built from a prefab, holding a guard from GetGuardDisposable until that view
 * closes. The purchase log button fetches the user's currencies, stores them in UserDataRepository
 * and shows two summed amounts in a single dialog. Explicit interface methods give the frame its
 * title, subtitle, help link, back action and red background.
 */
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MenuOtherPage : PagePresenter,IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IBgEffect
{
    [SerializeField]
    private Button _agreement;
    [SerializeField]
    private Button _policy;
    [SerializeField]
    private Button _copyRight;
    [SerializeField]
    private Button _regal;
    [SerializeField]
    private Button _purchase;
    [SerializeField]
    private GameObject _webviewProto;
    /// <summary>
    /// Every button subscription is tied to this GameObject with AddTo, so all of them end when the
    /// page object is destroyed.
    /// </summary>
    private void Start()
    {
        //利用規約
        _agreement.OnClickAsObservable()
                        .Subscribe(_ =>
                        {
                            OpenWebView("http://app.example/webview/legal/kiyaku.html");
                        }).AddTo(gameObject);

        //プライバシーポリシー
        _policy.OnClickAsObservable()
                        .Subscribe(_ =>
                        {
                            OpenWebView("http://corp.example/privacy.html");
                        }).AddTo(gameObject);

        //著作権表示
        _copyRight.OnClickAsObservable()
                        .Subscribe(_ =>
                        {
                            OpenWebView("https://www.google.co.jp/");
                        }).AddTo(gameObject);

        //特商法表示
        _regal.OnClickAsObservable()
                        .Subscribe(_ =>
                        {
                            OpenWebView("https://www.google.co.jp/");
                        }).AddTo(gameObject);

        //購入ログ
        _purchase.OnClickAsObservable()
                        .Subscribe(_=> {
                            StartCoroutine(ShowPurchaseLogTask());
                        }).AddTo(gameObject);


    }

    /// <summary>
    /// Each call creates a new view instance. The guard is released and the instance destroyed only
    /// in the close callback, and returning true there lets the view close.
    /// </summary>
    void OpenWebView(string url)
    {
        GameObject view = Instantiate(_webviewProto);
        UniWebView webview = view.GetComponentInChildren<UniWebView>();
        var guard = GetGuardDisposable();
        webview.OnShouldClose += (UniWebView _view) => {
            Destroy(view);
            guard.Dispose();
            return true;
        };
        webview.Load(url);
        webview.Show();
    }
    /// <summary>
    /// 購入ログ表示
    /// </summary>
    IEnumerator ShowPurchaseLogTask()
    {
        int freeNum = 0;
        int payNum = 0;

        // The guard and loading indicator are held only while the request runs, and DialogHandler
        // runs after both are released. On error the coroutine ends without showing a dialog or
        // touching the stored currencies.
        var api = ObservableClient.Get<CurrencyResponse>("currencies", false);
        using(GetGuardDisposable())
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return api;
        }
        {
            yield return ObservableClient.DialogHandler(api);

            if (api.HasError)
            {
                //エラー
                yield break;
            }
            // Sums Num over Type 10 entries into payNum and over Type 11 entries into freeNum.
            // Entries of other types are ignored, and a type with no entries sums to 0.
            payNum = api.Result.Currencies.Where(x => x.Type == 10).Sum(x => x.Num);
            freeNum = api.Result.Currencies.Where(x => x.Type == 11).Sum(x => x.Num);

            //データを更新
            SingletonMonoBehaviour<UserDataRepository>.Instance.currencies = api.Result.Currencies;
        }

        // The localized format receives payNum as {0} and freeNum as {1}; the dialog is hidden
        // once WaitForDecide finishes.
        DialogPresenter dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Single, new SingleDialogData { text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_Currencies"), payNum, freeNum) }, false);
        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Menu");
    }
    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://app.example/webview/help/menu.html#sub08");
    }
    string ILowerSubTitleParts.GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_Other");
    }
    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Red;
    }
}
