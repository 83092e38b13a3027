/*
 * Shows the player's present box as a scrolling list split by tab, lets the player claim one
 * present or all of them through server calls, and keeps the badge and claim-all button in step
 * with the stored presents. OnPreShow loads the presents into the shared UserDataRepository,
 * OnShowStart draws tab 0, and every tab change or successful claim calls Refresh. Each claim
 * coroutine holds the input guard and loading indicator only while a request is in flight and
 * shows any error dialog. It stops at the first failed request, so stored data changes only after
 * every request in its chain succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PresentBoxPage : PagePresenter, IRightNavigationParts, IHelpParts, IBackButton, IBgEffect
{
    #region SerializeField
    [SerializeField]
    private UI_TabGroup _tab;
    [SerializeField]
    private InfiniteScrollEx _scroll;
    [SerializeField]
    private Text _badge;
    [SerializeField]
    private Button _allReceive;
    #endregion

    #region private
    /// <summary>
    /// Last tab index passed to Refresh. Claims redraw this tab, and the help button picks its page
    /// from it.
    /// </summary>
    private int _indexCache;

    private void Start()
    {
        // The tab group's first argument is used as the tab index; the second is ignored.
        _tab.OnTabChanged += (arg1, arg2) => { Refresh(arg1); };
        this._allReceive.OnClickAsObservable().Subscribe(_ => { StartCoroutine(AllReceiveTask()); }).AddTo(this.gameObject);
    }

    private void Refresh(int index)
    {
        //重要！！！！！ after read is 0 

        _indexCache = index;

        // Tab 0 lists presents whose State is 1, and any other tab lists State 0. Receive sets
        // State to 0, so a claimed present moves from tab 0 to the other tab on the next refresh.
        int displayState = (index == 0) ? 1 : 0;

        // displayingPresents is the filtered array the scroll view counts. It is rebuilt on every
        // refresh, so it stays in step with presents.
        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPresents = SingletonMonoBehaviour<UserDataRepository>.Instance.presents
            .Where(x => x.State == displayState).ToArray();

        this._scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPresents.Length);
        this._scroll.ResetNormalizedPosition();

        {
            // The badge counts State 1 presents across the whole box, not just the open tab, and
            // its parent is hidden at 0. For example, 3 unclaimed presents show "3" and keep the
            // badge visible on either tab.
            var count = SingletonMonoBehaviour<UserDataRepository>.Instance.presents.Count(x => x.State == 1);
            this._badge.text = count.ToString();
            this._badge.transform.parent.gameObject.SetActive(count > 0);
        }

        // Claim-all is offered only on tab 0, and only when that tab has at least one present.
        this._allReceive.gameObject.SetActive(displayState == 1 && SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPresents.Length > 0);
    }

    private IEnumerator AllReceiveTask()
    {
        // Runs three requests in order: claim all, reload currencies, then reload the present
        // list. A failure at any step ends the coroutine before the repository is written.
        var api = ObservableClient.Post<PresentBoxResponse>(string.Format("presentboxes/all"), null);

        using (this.GetGuardDisposable())
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return api;
        }

        yield return ObservableClient.DialogHandler<PresentBoxResponse>(api);

        if (api.HasError)
        {
            yield break;
        }

        var currenciesApi = ObservableClient.Get<CurrencyResponse>("currencies");

        using (this.GetGuardDisposable())
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return currenciesApi;
        }

        yield return ObservableClient.DialogHandler<CurrencyResponse>(currenciesApi);

        if (currenciesApi.HasError)
        {
            yield break;
        }

        var upd = ObservableClient.Get<PresentBoxResponse>(string.Format("presentboxes"));

        using (this.GetGuardDisposable())
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return upd;
        }

        yield return ObservableClient.DialogHandler<PresentBoxResponse>(upd);

        if (upd.HasError)
        {
            yield break;
        }

        // Both lists are replaced together, and only after all three requests succeeded, so the
        // shown currencies and presents never come from a partial run.
        SingletonMonoBehaviour<UserDataRepository>.Instance.presents = upd.Result.Presentboxes;
        SingletonMonoBehaviour<UserDataRepository>.Instance.currencies = currenciesApi.Result.Currencies;

        this.Refresh(this._indexCache);
    }
    #endregion

    #region public
    override public IEnumerator OnPreShow()
    {
        // Stores presents without the guard or loading wrappers. Refresh, called from OnShowStart,
        // reads this list, so it must be filled before the page is drawn.
        var api = ObservableClient.Get<PresentBoxResponse>("presentboxes", true);
        yield return api;
        SingletonMonoBehaviour<UserDataRepository>.Instance.presents = api.Result.Presentboxes;
    }

    override protected void OnShowStart()
    {
        base.OnShowStart();
        this.Refresh(0);
    }

    /// <summary>
    /// Claims one present, then reloads currencies. It does not refetch the list; instead it flips
    /// the local model's State so that Refresh regroups it.
    /// </summary>
    public IEnumerator Receive(UserPresentBoxModel model)
    {
        var api = ObservableClient.Post<PresentBoxResponse>(string.Format("presentboxes/{0}", model.Id), null);

        using (this.GetGuardDisposable())
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return api;
        }

        yield return ObservableClient.DialogHandler<PresentBoxResponse>(api);

        if (api.HasError)
        {
            yield break;
        }

        var currenciesApi = ObservableClient.Get<CurrencyResponse>("currencies");

        using (this.GetGuardDisposable())
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return currenciesApi;
        }

        yield return ObservableClient.DialogHandler<CurrencyResponse>(currenciesApi);

        if (currenciesApi.HasError)
        {
            yield break;
        }

        // Set only after both requests succeed, so an earlier failure leaves the present under tab
        // 0.
        model.State = 0;
        SingletonMonoBehaviour<UserDataRepository>.Instance.currencies = currenciesApi.Result.Currencies;

        this.Refresh(this._indexCache);
    }
    #endregion

    #region IRightNavigationParts
    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_PresentBox");
    }
    #endregion

    #region IHelpParts
    void IHelpParts.OnHelp()
    {
        // Tab 0 opens one help anchor, and every other tab opens a second one.
        if (this._indexCache == 0)
        {
            Application.OpenURL("http://game.example/webview/help/home.html#sub07");
        }
        else
        {
            Application.OpenURL("http://game.example/webview/help/home.html#sub08");
        }
    }
    #endregion

    #region IBackButton
    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }
    #endregion

    #region IBgEffect
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Green;
    }
    #endregion
}
