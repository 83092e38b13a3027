/*
 * Shows the friend hub, with four buttons that each open the friend list page in one mode. Each
 * button passes a FriendListPageData with the matching DisplayType. The click subscriptions are
 * made in Start and bound with AddTo to this game object, so they are disposed when it is
 * destroyed. The title, help link, back action and pink background are the same as on the friend
 * list page.
 */
using UniRx;
using UnityEngine;

public class FriendTopPage : PagePresenter, IRightNavigationParts, IHelpParts, IBackButton, IBgEffect
{
    /// <summary>
    /// Only the inner button of each part is used here, to subscribe to its clicks.
    /// </summary>
    [SerializeField] private UI_ButtonWithHelp _search;
    [SerializeField] private UI_ButtonWithHelp _mutual;
    [SerializeField] private UI_ButtonWithHelp _follow;
    [SerializeField] private UI_ButtonWithHelp _follower;

    private void Start()
    {
        // Each click creates new page data; the list page reads the mode in SetReceivableData.
        _search.button.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.FriendList, true, new FriendListPageData(){displayType = FriendListPage.DisplayType.Search})).AddTo(gameObject);
        _mutual.button.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.FriendList, true, new FriendListPageData(){displayType = FriendListPage.DisplayType.Mutual})).AddTo(gameObject);
        _follow.button.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.FriendList, true, new FriendListPageData(){displayType = FriendListPage.DisplayType.Follow})).AddTo(gameObject);
        _follower.button.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.FriendList, true, new FriendListPageData(){displayType = FriendListPage.DisplayType.Follower})).AddTo(gameObject);
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Friend");
    }

    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://help.example/webview/help/home.html#sub09");
    }

    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Pink;
    }
}
