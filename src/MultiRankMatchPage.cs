/*
 * Runs the rank-match lobby. Start wires buttons to the partner, deck and reward pages, the event
 * banner URL and the matching flow; every event id and the banner image come from the first
 * schedule entry of the shared multi-battle home model. Pressing start shows a matching dialog and
 * hands StartBattleCallback to BattleStarter, which reports the matching result. If the player
 * retries after a timeout, control loops back into StartButtonOnClick; after a success the page
 * waits two seconds before signalling RPC readiness. OnPreShow loads rank-match status and common
 * data before the profile and banner are set up.
 */
using Battle;
using Battle.Network;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Passed to the reward list page to say which event's rewards it should show.
/// </summary>
public class MultiRankMatchRewardPageData : ReceivableDataBase
{
    public int eventId;
}
public class MultiRankMatchPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IBgEffect
{
    [SerializeField] private Button _changePartner;
    [SerializeField] private Button _changeDeck;
    [SerializeField] private Button _rewardList;
    [SerializeField] private Button _start;

    [SerializeField] private Button _bannerBtn;
    [SerializeField] private Image _banner;

    [SerializeField] private ReuseProfile _profile;

    /// <summary>
    /// Kept so StartBattleCallback can report success on the same dialog that StartButtonOnClick
    /// opened.
    /// </summary>
    MultiMatchingDialog matchingDialog;

    private void Start()
    {
        _changePartner.OnClickAsObservable().Subscribe(_ =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloPartner);
        }).AddTo(gameObject);
        _changeDeck.OnClickAsObservable().Subscribe(_ =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.DeckTop);
        }).AddTo(gameObject);
        _rewardList.OnClickAsObservable().Subscribe(_ =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.MultiRankMatchReward, true, new MultiRankMatchRewardPageData
            {
                eventId = SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule[0].EventId,
            });
        }).AddTo(gameObject);
        _start.OnClickAsObservable().Subscribe(_ =>
        {
            StartCoroutine(StartButtonOnClick());
        }).AddTo(gameObject);

        _bannerBtn.OnClickAsObservable().Subscribe(_ =>
        {
            Application.OpenURL($"http://www.game.example/webview/event_reward/{SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule[0].EventId}.html");
        }).AddTo(gameObject);
    }

    /// <summary>
    /// 「スタート」ボタン押下時の処理
    /// </summary>
    private System.Collections.IEnumerator StartButtonOnClick()
    {
        matchingDialog = (MultiMatchingDialog)SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.MultiMatching);
        // The matching type is set right after the dialog is created, before matching begins.
        matchingDialog._matchingType = MultiMatchingDialog.MatchingType.RankMatch;

        // Matching runs inside BattleStarter, which calls StartBattleCallback with the result, a
        // partner id and a leader card id.
        yield return SingletonMonoBehaviour<BattleStarter>.Instance.StartRankMatchBattleMatching(StartBattleCallback);

        Debug.Log("Start battle rank");
        yield break;
    }

    /// <summary>
    /// マッチング終了時コールバック
    /// </summary>
    private System.Collections.IEnumerator StartBattleCallback(BattleStarter.ResultMatching resultMatching, int partnerId, int leaderCardId)
    {
        switch (resultMatching)
        {
            case BattleStarter.ResultMatching.NoRoom:
                {
                    // The matching dialog is hidden before the missing-room dialog opens; once
                    // that dialog is closed, nothing else happens.
                    SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
                    var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.MultiMissingRoom);
                    yield return dialog.WaitForDecide();
                }

                yield break;
            case BattleStarter.ResultMatching.TimeOut:
                {
                    SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
                    var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.MultiTimeout);
                    yield return dialog.WaitForDecide();
                    // Yes restarts the whole flow with a new matching dialog; any other answer
                    // simply ends it.
                    if (dialog.decisionType == DecisionType.Yes)
                    {
                        yield return StartButtonOnClick();
                    }

                }

                yield break;
            case BattleStarter.ResultMatching.Success:
                // On success the matching dialog stays open and is given partnerId and
                // leaderCardId.
                matchingDialog.MatchingSuccess(partnerId, leaderCardId);
                break;
            default:
                // Any other result only hides the matching dialog.
                SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
                yield break;
        }

        // Only the success case reaches this point, and the two-second wait comes before
        // OnRpcReady is called.
        yield return new WaitForSeconds(2.0f);
        SingletonMonoBehaviour<PhotonManager>.Instance.OnRpcReady();
    }

    public override System.Collections.IEnumerator OnPreShow()
    {
        // The event id in the status path is read from the first schedule entry, and the commons
        // request runs only after this one completes.
        var statusApi = ObservableClient.Get<MultiBattleRankMatchStatusResponse>($"multibattle/rankmatch/status/{SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule[0].EventId}", true);
        yield return statusApi;
        SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchStatus = statusApi.Result.Status;

        var api = ObservableClient.Get<CommonResponse>("commons", true);
        yield return api;
        SingletonMonoBehaviour<UserDataRepository>.Instance.common = api.Result.Commons;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        _profile.SetInformation(ReuseProfile.ProfileType.RankMatch);

        // Subscribe starts the texture load into the banner image; its result is not used.
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule[0].ImagePath, ImageSize.UnSpecified, _banner)
            .Subscribe();
    }

    protected override void OnHideStart()
    {
        base.OnHideStart();
        // Cleared every time this page starts hiding.
        SingletonMonoBehaviour<UserDataRepository>.Instance.isBattleResult = false;
    }

    /// <summary>
    /// These public methods implement the interface members implicitly, while GetBgColor below is
    /// implemented explicitly.
    /// </summary>
    public string GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Multi");
    }

    public string GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_MatchRank");
    }

    public void OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    public void OnHelp()
    {
        Application.OpenURL("http://www.game.example/webview/help/multi.html#sub02");
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Red;
    }
}
