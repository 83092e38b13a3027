/*
 * Shows the player's missions in three tabs, one per mission type. OnPreShow loads all missions
 * into the shared UserDataRepository. Each tab change, and each showing of the page, filters them
 * by type into displayingMissions and resizes the scroll list to match. Receive claims one
 * mission, refetches currencies and refilters the current tab.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class MissionPage : PagePresenter, IRightNavigationParts, IHelpParts, IBackButton, IBgEffect
{
    [SerializeField] private UI_TabGroup _tab;
    [SerializeField] private InfiniteScrollEx _scroll;

    /// <summary>
    /// Last selected tab, kept so that showing the page again and Receive both reopen the same tab.
    /// </summary>
    private int _indexCache;
    /// <summary>
    /// Mission type of the tab on screen; it stays 0 until the first Refresh, so help opens nothing
    /// before then.
    /// </summary>
    private int missionType;

    private void Start()
    {
        _tab.OnTabChanged += (index, tab) => OnTabChanged(index);
    }

    // Tabが切り替わったら
    private void OnTabChanged(int index)
    {
        _indexCache = index;
        Refresh(index);
    }

    // リストを更新するメソッド
    private void Refresh(int index)
    {
        // Tab 0 maps to type 1, tab 1 to type 2 and tab 2 to type 3; any other index falls back to
        // type 1.
        missionType = 1;
        if (index == 1) missionType = 2;
        else if (index == 2) missionType = 3;

        // The filtered list is stored in the repository rather than on the page, and the scroll is
        // sized by its length.
        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMissions = SingletonMonoBehaviour<UserDataRepository>.Instance.missions
            .Where(x => x.Type == missionType)
            .ToArray();

        _scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMissions.Length);
        _scroll.ResetNormalizedPosition();
    }

    public override IEnumerator OnPreShow()
    {
        var api = ObservableClient.Get<MissionResponse>("missions", true);
        yield return api;
        SingletonMonoBehaviour<UserDataRepository>.Instance.missions = api.Result.Missions;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Replays the cached tab so the list is filtered right after the missions have loaded.
        OnTabChanged(this._indexCache);
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Request");
    }

    void IHelpParts.OnHelp()
    {
        switch (missionType)
        {
            case 1: Application.OpenURL("http://www.game.example/webview/help/mission.html#sub01"); break;
            case 2: Application.OpenURL("http://www.game.example/webview/help/mission.html#sub02"); break;
            case 3: Application.OpenURL("http://www.game.example/webview/help/mission.html#sub03"); break;
        }
        
    }

    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Yellow;
    }

    public IEnumerator Receive(UserMissionModel model)
    {
        var missionApi = ObservableClient.Get<MissionResponse>($"missions/receive/{model.MissionId}", false);
        // The guard and loading indicator cover only the request; DialogHandler runs after both
        // are released.
        using (GetGuardDisposable())
        {
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
            {
                yield return missionApi;
            }
        }
        yield return ObservableClient.DialogHandler(missionApi);
        // The model's state changes in place only when the receive request succeeded.
        if (!missionApi.HasError) model.State = (int)MissionState.Received;

        // Currencies are refetched even when receiving failed.
        var currenciesApi = ObservableClient.Get<CurrencyResponse>("currencies", false);
        using (GetGuardDisposable())
        {
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
            {
                yield return currenciesApi;
            }
        }
        yield return ObservableClient.DialogHandler(currenciesApi);
        if (!currenciesApi.HasError) SingletonMonoBehaviour<UserDataRepository>.Instance.currencies = currenciesApi.Result.Currencies;

        // Refilters the current tab so the changed mission state shows in the list.
        Refresh(_indexCache);
    }
}
