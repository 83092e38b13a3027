/*
 * Shows a scrolling list of friends in one of four modes: a search by player ID, or a filtered
 * view of the player's friends. The mode comes from SetReceivableData and otherwise defaults to
 * Search. OnPreShow loads the whole friend list into the shared UserDataRepository. OnShowStart
 * filters that list into displayingFriends and sizes the scroll view from it. In search mode,
 * OnShowComplete starts the search dialog loop. Follow and unfollow requests are posted to the
 * server, and then displayingFriends is changed in place rather than fetched again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class FriendListPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IDataReceiver, IBgEffect
{
    /// <summary>
    /// Resized with RefreshItems to the length of the array just stored in displayingFriends, so
    /// the two are always updated together.
    /// </summary>
    [SerializeField] private InfiniteScrollEx _scroll;

    /// <summary>
    /// Public, so Unity serializes it and it can be set in the inspector; SetReceivableData
    /// overwrites it when page data arrives.
    /// </summary>
    public DisplayType _displayType = DisplayType.Search;

    /// <summary>
    /// The numeric value of each member matters: OnShowStart compares a friend's Status with
    /// (int)_displayType.
    /// </summary>
    public enum DisplayType
    {
        Search,
        Follow,
        Follower,
        Mutual
    } 

    /// <summary>
    /// Unfollow is 0 and Follow is 1, and OnClickFollow treats 1 as a follow.
    /// </summary>
    public enum RequestFollow
    {
        Unfollow,
        Follow
    }

    /// <summary>
    /// Hidden on every show, and shown with a localized message only when a filtered mode has no
    /// entries.
    /// </summary>
    [SerializeField]
    private UnityEngine.UI.Text cautionText;

    bool isStartActive = false;

    private void Start()
    {

    }

    /// <summary>
    /// Runs one round of the search dialog. It starts itself again as a new coroutine when the
    /// round gives no list: the typed ID is the player's own, the server returns no friends, or the
    /// request fails. Choosing No closes the page and ends the loop.
    /// </summary>
    IEnumerator SearchTask()
    {
        var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.FriendSearch);

        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

        if (dialog.decisionType == DecisionType.No){
            SingletonMonoBehaviour<UIManager>.Instance.HidePage();
            yield break;
        }
        
        // The search text is read from the repository's editingString, not from the dialog.
        // Searching for the player's own ID is caught here, before any request is sent.
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.editingString.Equals(SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId))
        {
            yield return ShowDialog("自分のユーザーIDです");
            // The new coroutine runs on its own and yield break ends this one, so rounds do not
            // nest.
            StartCoroutine(SearchTask());
            yield break;
        }
        var api =
                ObservableClient.Get<FriendResponse>(string.Format("friends/search/{0}", 
                    SingletonMonoBehaviour<UserDataRepository>.Instance.editingString), false);
        
        // The input guard and the loading indicator are held only while the request is awaited.
        // Both are disposed before DialogHandler runs.
        using (GetGuardDisposable())
        {
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
            {
                yield return api;
            }
        }
        yield return ObservableClient.DialogHandler(api);
        
        if (!api.HasError)
        {
            // An empty result opens the search dialog again instead of showing an empty list.
            if (api.Result.Friends.Length == 0)
                StartCoroutine(SearchTask());
            else
            {
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingFriends = api.Result.Friends;
                _scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingFriends.Length);
                // Scrolls back to the start so a new result list does not open at the previous
                // scroll position.
                _scroll.ResetNormalizedPosition();
            }
        }
        else
        { StartCoroutine(SearchTask()); }
        
    }

    /// <summary>
    /// Shows a one-button message dialog and returns only after it has been decided and hidden.
    /// </summary>
    IEnumerator ShowDialog(string message){
        yield return SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Single, new SingleDialogData
        {
            text = message
        }).WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }
    
    /// <summary>
    /// followRequest == 1 means follow, any other value means unfollow. The value is sent as "status" and
    /// also picks the Follow or Remove confirmation dialog.
    /// </summary>
    public IEnumerator OnClickFollow(string _playerID, int followRequest)
    {
        var _dialogDisplayType = followRequest == 1 ? FriendFollowDialog.DisplayType.Follow : FriendFollowDialog.DisplayType.Remove;
        var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.FriendFollow, new FriendFollowDialogData
        {
            displayType = _dialogDisplayType
        });

        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

        // Declining the confirmation returns with no request and leaves the list as it was.
        if (dialog.decisionType == DecisionType.No)
            yield break;

        Dictionary<string,string> data = new Dictionary<string, string>();
        data.Add("player_id", _playerID);
        data.Add("status", followRequest.ToString());

        var api =
                ObservableClient.Post<FriendResponse>("friends", data, false);
        
        using (GetGuardDisposable())
        {
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
            {
                yield return api;
            }
        }
        yield return ObservableClient.DialogHandler(api);

        if (!api.HasError)
        {
            // Starts as the current array, so a mode that does not reassign it keeps the same
            // entries and only the refresh below runs.
            var shownFriends = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingFriends;
            switch (_displayType)
            {
                default:
                    break;
                case  DisplayType.Search:
                    // Search mode replaces the shown results with the server's response and opens
                    // the search dialog again at once.
                    shownFriends = api.Result.Friends;
                    StartCoroutine(SearchTask());
                    break;
                case  DisplayType.Follow:
                case  DisplayType.Mutual:
                    // Follow and Mutual remove the changed player. Example: three entries with one
                    // matching _playerID leave two, and RefreshItems gets 2.
                    shownFriends = (SingletonMonoBehaviour<UserDataRepository>.Instance.displayingFriends.Where((_f,i) => _f.PlayerId != _playerID ).ToArray());
                    break;
                case  DisplayType.Follower:
                    
                    // Follower keeps the row and changes its Status in place: 3 after a follow, 2
                    // after an unfollow. Status 3 is the value the Mutual filter in OnShowStart
                    // selects.
                    if (followRequest == 1)
                    {
                        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingFriends
                            .Where((_f, i) => _f.PlayerId == _playerID)
                            .FirstOrDefault().Status = 3;
                    }
                    else
                    {
                        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingFriends
                            .Where((_f, i) => _f.PlayerId == _playerID)
                            .FirstOrDefault().Status = 2; 
                    }

                    break;
            }

            // Written back in every mode, so the repository and the count given to the scroll view
            // stay in step.
            SingletonMonoBehaviour<UserDataRepository>.Instance.displayingFriends = shownFriends;
            _scroll.RefreshItems(shownFriends.Length);
            _scroll.ResetNormalizedPosition();
            
        }
        
    }

    /// <summary>
    /// Runs before the page is shown. It stores the full friend list as the repository's friends
    /// array, which OnShowStart filters.
    /// </summary>
    public override IEnumerator OnPreShow()
    {
       var api =
           ObservableClient.Get<FriendResponse>("friends", true);

       yield return api;
       
       SingletonMonoBehaviour<UserDataRepository>.Instance.friends = api.Result.Friends;
       
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        
        cautionText.gameObject.SetActive(false);
        
        // Search mode shows nothing here; its results come later from SearchTask, which
        // OnShowComplete starts.
        if (_displayType != DisplayType.Search)
        {
            UserFriendModel[] shownFriends;
            
            switch (_displayType)
            {
                default:
                    shownFriends =
                        (SingletonMonoBehaviour<UserDataRepository>.Instance.friends.Where(x => (x.Status == (int) _displayType)))
                        .ToArray();
                    break;
                // Follow and Follower select rows with predicates on the model itself, not with a
                // single Status value.
                case DisplayType.Follow:
                    shownFriends =
                        (SingletonMonoBehaviour<UserDataRepository>.Instance.friends.Where(x => (x.IsDisplayFollow())))
                        .ToArray();
                    break;
                case DisplayType.Follower:
                    shownFriends =
                        (SingletonMonoBehaviour<UserDataRepository>.Instance.friends.Where(x => (x.IsDisplayFollower())))
                        .ToArray();
                    break;
                // (int)DisplayType.Mutual is 3, so only friends whose Status is 3 are kept.
                case DisplayType.Mutual:
                    shownFriends =
                        (SingletonMonoBehaviour<UserDataRepository>.Instance.friends.Where(x => (x.Status == (int) _displayType)))
                        .ToArray();
                    break;
            }
            

            // Stored even when empty, so later follow actions work on this mode's filtered list.
            SingletonMonoBehaviour<UserDataRepository>.Instance.displayingFriends = shownFriends;
            if (shownFriends.Length == 0)
            {
                // RefreshItems(0) removes rows left from an earlier show; the caution text then
                // says which list is empty.
                _scroll.RefreshItems(0);
                cautionText.gameObject.SetActive(true);
                switch (_displayType)
                {
                    case DisplayType.Follow :
                        cautionText.text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendStatus_NoFollow");
                        break;
                    case DisplayType.Follower:
                        cautionText.text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendStatus_NoFollower");
                        break;
                    case DisplayType.Mutual:
                        cautionText.text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendStatus_NoMutual");
                        break;
                }
            }
            else
            {
                _scroll.RefreshItems(shownFriends.Length);
                _scroll.ResetNormalizedPosition();
            }
            
        }
        else
        {
            // The search list stays empty until a search returns results.
            _scroll.RefreshItems(0);
        }
        
    }

    protected override void OnShowComplete()
    {
        base.OnShowComplete();
        // The search dialog opens only after the show transition has finished.
        if (_displayType == DisplayType.Search)
        {
            StartCoroutine(SearchTask());
        }
    }

    public string GetTitle()
    {
        // The title is the same for every mode; GetSubTitle gives the mode-specific text.
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Friend");
    }

    public void OnHelp() 
    {
        // Opens the friend section of the help page with Application.OpenURL.
        Application.OpenURL("http://help.example/webview/help/home.html#sub09");
    }

    public string GetSubTitle()
    {
        switch (_displayType)
        {
            case DisplayType.Search:
                return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendStatus_Search");
            case DisplayType.Follow:
                return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendStatus_Follow");
            case DisplayType.Follower:
                return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendStatus_Follower");
            case DisplayType.Mutual:
                return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("FriendStatus_Mutual");
            default:
                // A mode value outside the four members gives an empty subtitle.
                return string.Empty;
        }
    }

    public void OnBack() 
    {
        // Closes this page, as SearchTask also does when its dialog is declined.
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        // Expects a FriendListPageData. For any other type the as cast gives null, and reading
        // displayType then throws.
        _displayType = (data as FriendListPageData).displayType;
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        // The same pink background as the friend top page.
        return BgEffectParts.ColorCategory.Pink;
    }
}
