/*
 * Shows rank match rewards on two tabs. Tab index 0 builds one row for each ranking-reward group
 * and each title-reward group by cloning a prototype. Any other index fills a point-reward scroll
 * list and shows the points left until the next unclaimed reward. SetReceivableData stores the
 * event id, and OnPreShow then requests the point and rank rewards for that id and stores them,
 * grouped, in UserDataRepository. OnShowStart replays the cached tab through Refresh, which reads
 * those stored lists, and OnHideStart destroys the cloned rows so the next show builds them again.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

public class MultiRankMatchRewardPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IBgEffect, IDataReceiver
{
    [SerializeField]
    private UI_TabGroup _tab;

    [SerializeField]
    private InfiniteScrollEx _scrollPointReward;

    [SerializeField]
    private InfiniteScrollEx _scrollRankReward;

    /// <summary>
    /// Label showing the points left until the next unclaimed point reward, written by Refresh on
    /// the point tab.
    /// </summary>
    [SerializeField]
    private Text _nextPoint;

    [SerializeField]
    private Button _bannerBtn;

    [SerializeField]
    private Image _banner;

    /// <summary>
    /// Row template; each ranking or title group gets one active clone of it, placed under
    /// _rewardParent.
    /// </summary>
    [SerializeField]
    private GameObject _rewardProto = null;

    [SerializeField]
    private GameObject _rewardParent = null;

    /// <summary>
    /// Set by SetReceivableData and used in both request paths in OnPreShow, so the data must
    /// arrive before the page is pre-shown.
    /// </summary>
    private int _eventId;

    /// <summary>
    /// Last selected tab, replayed by OnShowStart so the page reopens on the same tab.
    /// </summary>
    private int _indexCache;

    /// <summary>
    /// Clones currently shown for ranking groups; a non-empty list also tells Refresh that the rank
    /// tab is already built.
    /// </summary>
    private List<GameObject> listRanking = new List<GameObject>();

    private List<GameObject> listTitle = new List<GameObject>();

    private void Start()
    {
        // Every tab switch goes through OnTabChanged, which caches the index and then refreshes.
        _tab.OnTabChanged += (int index, UI_Tab tab) =>
         {
             OnTabChanged(index);
         };

        // バナー
        _bannerBtn.OnClickAsObservable().Subscribe(_ => {
            // The page address is built from the EventId of the first schedule entry in the
            // multi-battle home model.
            Application.OpenURL(string.Format("http://game-webview.example/webview/event_reward/{0}.html", SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.
            Schedule[0].EventId));
        }).AddTo(gameObject);
    }

    /// <summary>
    /// タブ切り替え時の処理
    /// </summary>
    private void OnTabChanged(int index)
    {
        _indexCache = index;
        Refresh(index);
    }

    /// <summary>
    /// UI初期化
    /// </summary>
    private void ClearListView()
    {
        // Destroying the clones and then emptying both lists lets the next index-0 Refresh pass
        // its guard and rebuild the rows from current data.
        for (int i = 0; i < listRanking.Count; ++i)
        {
            GameObject.Destroy(listRanking[i]);
        }
        listRanking.Clear();

        for (int i = 0; i < listTitle.Count; ++i)
        {
            GameObject.Destroy(listTitle[i]);
        }
        listTitle.Clear();
    }

    /// <summary>
    /// 各種更新
    /// </summary>
    private void Refresh(int index)
    {
        // Index 0 is the rank tab; every other index is treated as the point tab.
        if ((index + 1) == 1)
        {
            // 既にデータが生成されている場合は処理を行わない
            if (listRanking.Count >= 1)
            {
                return;
            }

            // Each element is an array of rewards sharing one RankingMin, grouped in OnPreShow, so
            // one row is built per group.
            var listRankReward = SingletonMonoBehaviour<UserDataRepository>.Instance.rankingRewardList;
            for (int i = 0; i < listRankReward.Count(); ++i)
            {
                var reward = GameObject.Instantiate<GameObject>(_rewardProto);
                // SetParent keeps the world transform by default, so scale and local position are
                // reset afterwards to sit cleanly in the parent layout.
                reward.transform.SetParent(_rewardParent.transform);
                reward.transform.localScale = Vector3.one;
                reward.transform.localPosition = Vector3.zero;
                reward.SetActive(true);
                listRanking.Add(reward);
                reward.GetComponent<RankMatchRankRewardItem>().UpdateRankingReward(listRankReward[i]);
            }

            // Title rows are added under the same parent after the ranking rows, so they follow
            // them in sibling order.
            var listTitleReward = SingletonMonoBehaviour<UserDataRepository>.Instance.titleRewardList;
            for (int i = 0; i < listTitleReward.Count(); ++i)
            {
                var reward = GameObject.Instantiate<GameObject>(_rewardProto);
                reward.transform.SetParent(_rewardParent.transform);
                reward.transform.localScale = Vector3.one;
                reward.transform.localPosition = Vector3.zero;
                reward.SetActive(true);
                listTitle.Add(reward);
                reward.GetComponent<RankMatchRankRewardItem>().UpdateTitleReward(listTitleReward[i]);
            }
        }
        else
        {
            // The scroll is sized to the number of point rewards, one item per reward.
            var count = SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchPointReward.Length;
            _scrollPointReward.RefreshItems(count);

            var claimedCount = SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchPointReward.Where(r => r.IsGet).Count();
            // With 0 or 1 rewards claimed the list stays at the top (1.0); with all claimed it
            // goes to the bottom (0.0).
            if (claimedCount <= 1)
            {
                _scrollPointReward.SetNotmalizedPosition(1.0f);
            }
            else if (claimedCount == count)
            {
                _scrollPointReward.SetNotmalizedPosition(0.0f);
            }
            else
            {

                var cellHeight_p = 105.0f;
                var maxHeight = cellHeight_p * (count - 5);
                var currentHeight = cellHeight_p * (claimedCount - 1);
                // Maps the claimed count to a scroll offset, 1 at the top and 0 at the bottom,
                // with 105 per cell and five cells treated as visible. Example: count 20, claimedCount 4
                // gives 1 - 315/1575 = 0.8.
                var position = 1.0f - (currentHeight / maxHeight);
                _scrollPointReward.SetNotmalizedPosition(position);
            }

            // Takes the Point of the first unclaimed reward in array order; when all are claimed
            // it is zero, so the difference is negative and clamped. Example: next 500, current
            // 320 shows "180pt"; current 600 shows "0pt".
            var nextRewardPoint = SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchPointReward.Where(r => !r.IsGet).Select(r => r.Point).FirstOrDefault();
            var pointsToNextReward = nextRewardPoint - SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchStatus.Point;
            pointsToNextReward = (pointsToNextReward < 0) ? 0 : pointsToNextReward;
            _nextPoint.text = string.Format("{0}pt", pointsToNextReward);
        }
    }

    /// <summary>
    /// 事前表示
    /// </summary>
    public override IEnumerator OnPreShow()
    {
        // The two requests run one after the other, and each result is stored before the page is
        // shown.
        ObservableYieldInstruction<MultiBattleRankMatchPointRewardResponse> requestPointReward =
            ObservableClient.Get<MultiBattleRankMatchPointRewardResponse>(string.Format("multibattle/rankmatch/point_reward/{0}", _eventId), true);
        yield return requestPointReward;
        SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchPointReward = requestPointReward.Result.PointReward;

        ObservableYieldInstruction<MultiBattleRankMatchRankRewardResponse> requestReward =
            ObservableClient.Get<MultiBattleRankMatchRankRewardResponse>(string.Format("multibattle/rankmatch/rank_reward/{0}", _eventId), true);
        yield return requestReward;

        // Sorting by RankingMin before grouping gives groups in ascending order, since GroupBy
        // keeps first-appearance order. Example: RankingMin 2, 1, 1 becomes the groups [1, 1] and
        // [2].
        requestReward.Result.RankReward.RankingReward = requestReward.Result.RankReward.RankingReward.OrderBy(t => t.RankingMin).ToArray();
        var listRanking = new List<MultiBattleRankMatchRankRewardRankingModel[]>();
        var listGroupRanking = requestReward.Result.RankReward.RankingReward.GroupBy(x => x.RankingMin).Where(g => g.Count() >= 1).ToList();
        foreach (var listGroup in listGroupRanking.ToArray())
        {
            listRanking.Add(listGroup.ToArray());
        }
        SingletonMonoBehaviour<UserDataRepository>.Instance.rankingRewardList = listRanking;

        // Title rewards are sorted and grouped by HierarchyMin in the same way as the ranking
        // rewards above.
        requestReward.Result.RankReward.TitleReward = requestReward.Result.RankReward.TitleReward.OrderBy(t => t.HierarchyMin).ToArray();
        var listTitle = new List<MultiBattleRankMatchRankRewardTitleModel[]>();
        var listGroupTitle = requestReward.Result.RankReward.TitleReward.GroupBy(x => x.HierarchyMin).Where(g => g.Count() >= 1).ToList();
        foreach (var listGroup in listGroupTitle.ToArray())
        {
            listTitle.Add(listGroup.ToArray());
        }
        SingletonMonoBehaviour<UserDataRepository>.Instance.titleRewardList = listTitle;

        SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchRankReward = requestReward.Result.RankReward;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Reapplies the cached tab, which rebuilds rank rows cleared on hide or refreshes the
        // point list with data loaded in OnPreShow.
        OnTabChanged(_indexCache);

        // バナー表示
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.
            Schedule[0].ImagePath, ImageSize.UnSpecified, _banner).Subscribe();
    }

    protected override void OnHideStart()
    {
        base.OnHideStart();
        // Clears the cloned rows on hide so stale rewards are not kept across shows.
        ClearListView();
    }

    /// <summary>
    /// タイトル取得
    /// </summary>
    /// <returns>タイトル</returns>
    public string GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Multi");
    }

    /// <summary>
    /// サブタイトル取得
    /// </summary>
    /// <returns>サブタイトル</returns>
    public string GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_MatchRankReward");
    }
    
    /// <summary>
    /// ヘルプボタン
    /// </summary>
    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://game-webview.example/webview/help/multi.html#sub02");
    }

    /// <summary>
    /// 戻るボタン
    /// </summary>
    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    /// <summary>
    /// 背景色設定
    /// </summary>
    /// <returns>背景色指定</returns>
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Yellow;
    }

    /// <summary>
    /// データ受け取り
    /// </summary>
    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        // The data is expected to be a MultiRankMatchRewardPageData; its eventId drives the
        // OnPreShow requests.
        _eventId = (data as MultiRankMatchRewardPageData).eventId;
    }
}
