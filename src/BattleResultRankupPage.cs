/*
 * Shows the rank reached after a rank-match battle and the next goal for a better reward band,
 * then returns to the rank-match page. The rank icon and goal text come from the shared result
 * model and the master reward tables. God-rank players are placed in ranking bands; others are
 * placed in hierarchy bands found from their title and rank. The background pulses in a loop while
 * the page is up, and a reward-up panel slides in and back out only when the band improved. Next
 * reopens the rank-match page with alreadyRankup set, and OnHideComplete kills the tweens.
 */
using Assets;
using DG.Tweening;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carries only the win flag, which this page hands back unchanged to the rank-match page.
/// </summary>
public class BattleResultRankupPageData : ReceivableDataBase
{
	public bool winner;
}

public class BattleResultRankupPage : PagePresenter, IDataReceiver
{
	[SerializeField] private Button _next;
	[SerializeField] private BattleResultRankupUI resultUI;
	
	private bool					winner	= false;

	private void Start()
	{
		SetNextButton();
		// Puts the reward-up panel and its background at their start marks, which RankRewardUpAnim
		// moves them away from and back to.
		SetStartPos();
	}

	private void SetNextButton()
	{
		_next.OnClickAsObservable().Subscribe(_ =>
		{
			// With alreadyRankup true, the rank-match page opens at its final values without
			// animation and does not route back here on its next Next press.
			UIManager.Instance.ShowPage(Page.BattleResultRankmatch, false, new BattleResultRankmatchPageData
			{
				winner = winner,
				alreadyRankup = true
			});
		})
		.AddTo(gameObject);
	}

	private void Display()
	{
		MultiBattleRankMatchResultModel rankMatchResultModel = UserDataRepository.Instance.rankMatchResultModel;
		SetInfo(rankMatchResultModel);

		// The pulse runs on every rank-up; the reward-up slide runs only when IsRankRewardUp finds
		// a better band.
		PageAnimation();

		if(IsRankRewardUp(rankMatchResultModel))
			RankRewardUpAnim();
	}

	private void SetStartPos()
	{
		resultUI.rewardupParts.position = resultUI.rewardupStart.position;
		resultUI.rewardupBgParts.position = resultUI.rewardupBgStart.position;
	}

	private void SetInfo(MultiBattleRankMatchResultModel rankMatchResultModel)
	{
		var rankIconDispTitle = rankMatchResultModel.AfterMultiData.Title;
		var rankIconDispRank = rankMatchResultModel.AfterMultiData.Rank;
		// Here IsGodRank(true), rather than the title text, chooses the GOD form of the key.
		var addressableKey = rankMatchResultModel.IsGodRank(true) ? string.Format("Rank/{0}.png", rankIconDispTitle) : string.Format("Rank/{0}_{1}.png", rankIconDispTitle, rankIconDispRank);
		AssetLoader.Instance.SetTextureAsObservable(addressableKey, ImageSize.UnSpecified, resultUI.rankIcon).Subscribe();

		if(rankMatchResultModel.IsGodRank(true))
		{
			resultUI.godRankNum.Clear();
			resultUI.godRankNum.Draw(rankMatchResultModel.AfterGodRank);

			// Ranking bands are ordered best first, so the goal is the band one index lower.
			int rewardIndex = CheckRankingRewardIndex(rankMatchResultModel.AfterGodRank);
			MasterRankMatchRankingRewardModel[] rewardMaster = MasterDataRepository.Instance.master.MasterRankMatchRankingRewards;
			// Index 0 is the best band, so there is nothing higher to reach.
			if (rewardIndex == 0)
			{
				resultUI.rewardupText.text = "ランクマッチ終了まで\n今の順位をキープしましょう！";
			}
			else
			{
				int maxRanking = -1;
				// Example: bands 1-10, 11-50 and 51-100 with ranking 30 give index 1, so the goal
				// is band 0's RankingMin, 1. A ranking outside every band gives -1, fails the
				// range check and falls back to the last band's RankingMin.
				if (0 <= rewardIndex - 1 && rewardIndex - 1 < rewardMaster.Length)
					maxRanking = rewardMaster[rewardIndex - 1].RankingMin;
				else
					maxRanking = rewardMaster[rewardMaster.Length - 1].RankingMin;

				// A minimum of 0 or less hides the goal text.
				if (0 < maxRanking)
					resultUI.rewardupText.text = "<color=#FF2DE8>" + maxRanking.ToString() + "位キープ</color>で\n報酬がさらにアップします！";
				else
					resultUI.rewardupText.gameObject.SetActive(false);
			}
		}
		else
		{
			int rank = GetRankHierarchy(rankMatchResultModel.AfterMultiData.Title, rankMatchResultModel.AfterMultiData.Rank);
			// Hierarchy bands are ordered lowest first, so the goal is the band at rewardIndex +
			// 1, shown as the rank whose Hierarchy equals that band's HierarchyMax.
			int rewardIndex = CheckHierarchyRewardIndex(rank);

			MasterRankMatchHierarchyRewardModel[] rewardMaster = MasterDataRepository.Instance.master.MasterRankMatchHierarchyRewards;
			MasterRankMatchRankModel[] rankMasters = MasterDataRepository.Instance.master.MasterRankMatchRanks;

			string title = string.Empty;
			string masterrank = string.Empty;

			// The top band has no next band, so the last band's HierarchyMax is used; a rank
			// outside every band gives -1, which makes band 0 the target.
			if (0 <= rewardIndex + 1 && rewardIndex + 1 < rewardMaster.Length)
			{
				foreach(var rankMaster in rankMasters)
				{
					if(rankMaster.Hierarchy == rewardMaster[rewardIndex + 1].HierarchyMax)
					{
						title = rankMaster.Title;
						masterrank = rankMaster.Rank;
						break;
					}
				}
			}
			else
			{
				int maxHierarchy = rewardMaster[rewardMaster.Length - 1].HierarchyMax;

				foreach (var rankMaster in rankMasters)
				{
					if (rankMaster.Hierarchy == maxHierarchy)
					{
						title = rankMaster.Title;
						masterrank = rankMaster.Rank;
						break;
					}
				}
			}

			resultUI.rewardupText.text = "<color=#FF2DE8>" + title + " " + masterrank + "到達</color>で\n報酬がさらにアップします！";
		}
	}

	private void PageAnimation()
	{
		resultUI.titleAnimSeq = DOTween.Sequence();
		// Scales up to rankupBgAnimScale and back to 1, each leg rankupBgAnimSec long, repeating
		// without end until OnHideComplete kills it.
		resultUI.titleAnimSeq.Append(resultUI.rankupBgRect.DOScale(resultUI.rankupBgAnimScale, resultUI.rankupBgAnimSec))
			.Append(resultUI.rankupBgRect.DOScale(1, resultUI.rankupBgAnimSec))
			.SetLoops(-1);
	}

	private void RankRewardUpAnim()
	{
		resultUI.rewardupAnimSeq = DOTween.Sequence();
		// The panel and its background share one timing: slide in over rankupInSec, hold for
		// rankupStopIntervalSec, slide back to the start; e.g. 0.3 and 1.0 take 1.6 seconds in
		// all.
		resultUI.rewardupAnimSeq.Append(resultUI.rewardupParts.DOMove(resultUI.rewardupEnd.position, resultUI.rankupInSec).SetEase(Ease.OutCirc))
								  .AppendInterval(resultUI.rankupStopIntervalSec)
								  .Append(resultUI.rewardupParts.DOMove(resultUI.rewardupStart.position, resultUI.rankupInSec).SetEase(Ease.OutCirc));

		resultUI.rewardupBgAnimSeq = DOTween.Sequence();
		resultUI.rewardupBgAnimSeq.Append(resultUI.rewardupBgParts.DOMove(resultUI.rewardupBgEnd.position, resultUI.rankupInSec).SetEase(Ease.OutCirc))
								.AppendInterval(resultUI.rankupStopIntervalSec)
								.Append(resultUI.rewardupBgParts.DOMove(resultUI.rewardupBgStart.position, resultUI.rankupInSec).SetEase(Ease.OutCirc));
	}

	private bool IsRankRewardUp(MultiBattleRankMatchResultModel rankMatchResultModel)
	{
		if (rankMatchResultModel.IsGodRank(false))
		{
			// For god rank a lower band index is better, so improvement means the index dropped,
			// e.g. 2 to 1; a -1 for a ranking outside every band is also lower than any band.
			int afterRanking = CheckRankingRewardIndex(rankMatchResultModel.AfterGodRank);
			int beforeRanking = CheckRankingRewardIndex(rankMatchResultModel.BeforeGodRank);

			return afterRanking < beforeRanking;
		}
		else
		{
			// Otherwise a higher band index is better; a title and rank missing from the rank
			// master give -1, which matches no band unless a band covers -1.
			int afterRank = GetRankHierarchy(rankMatchResultModel.AfterMultiData.Title, rankMatchResultModel.AfterMultiData.Rank);
			int beforeRank = GetRankHierarchy(rankMatchResultModel.BeforeMultiData.Title, rankMatchResultModel.BeforeMultiData.Rank);

			int afterRewardIndex = CheckHierarchyRewardIndex(afterRank);
			int beforeRewardIndex = CheckHierarchyRewardIndex(beforeRank);

			return afterRewardIndex > beforeRewardIndex;
		}
	}

	/// <summary>
	/// マスターの何番目のarrayに属すかを返す。マスターの順番は順位が高い順の昇順になっている。
	/// </summary>
	private int CheckRankingRewardIndex(int ranking)
	{
		// Both bounds are inclusive; the first band containing the ranking wins, and -1 means none
		// does.
		MasterRankMatchRankingRewardModel[] rewardMaster = MasterDataRepository.Instance.master.MasterRankMatchRankingRewards;

		for(int i = 0; i < rewardMaster.Length; i++)
		{
			if (rewardMaster[i].RankingMin <= ranking && ranking <= rewardMaster[i].RankingMax)
				return i;
		}

		return -1;
	}

	/// <summary>
	/// マスターの何番目のarrayに属すかを返す。マスターの順番は階級が低い順になっている（次に高い帯は次の要素）。
	/// </summary>
	private int CheckHierarchyRewardIndex(int hierarchy)
	{
		// Bounds are inclusive and the first matching band wins; -1 means no band contains the
		// hierarchy.
		MasterRankMatchHierarchyRewardModel[] rewardMaster = MasterDataRepository.Instance.master.MasterRankMatchHierarchyRewards;

		for(int i = 0; i < rewardMaster.Length; i++)
		{
			if (rewardMaster[i].HierarchyMin <= hierarchy && hierarchy <= rewardMaster[i].HierarchyMax)
				return i;
		}

		return -1;
	}


	/// <summary>
	/// ワンマンアーミーの位に付けられている階級の値を返す。
	/// </summary>
	/// <returns>
	/// 役職の階級の値を返します。求められなかった時は-1を返します。
	/// </returns>
	private int GetRankHierarchy(string title, string rank)
	{
		MasterRankMatchRankModel[] rankModels = MasterDataRepository.Instance.master.MasterRankMatchRanks;

		for(int i = 0; i < rankModels.Length; i++)
		{
			// Title and rank must both match exactly, by ordinal string equality.
			if (title == rankModels[i].Title && rank == rankModels[i].Rank)
				return rankModels[i].Hierarchy;
		}

		return -1;
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();

		Display();
	}

	protected override void OnHideComplete()
    {
        base.OnHideComplete();

		// The background pulse loops forever, so without this kill it would keep running after the
		// page hides.
		resultUI.titleAnimSeq.Kill();
		// The reward-up sequences exist only after a reward increase has been shown; Kill, an
		// extension method, does nothing on one that was never created.
		resultUI.rewardupAnimSeq.Kill();
		resultUI.rewardupBgAnimSeq.Kill();
	}

	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		// Expects BattleResultRankupPageData; any other type makes the cast null and this line
		// throw.
		winner = (data as BattleResultRankupPageData).winner;
	}
}

[System.Serializable]
public class BattleResultRankupUI
{
	public Image rankIcon;
	public Text rewardupText;
	public RankNumberItem godRankNum;

	/// <summary>
	/// Kept here so OnHideComplete can kill the looping pulse.
	/// </summary>
	public Sequence titleAnimSeq;

	public RectTransform rankupBgRect;
	public float rankupBgAnimScale;
	public float rankupBgAnimSec;

	public Sequence rewardupAnimSeq;
	public Sequence rewardupBgAnimSeq;
	public RectTransform rewardupParts;
	/// <summary>
	/// Markers whose positions the panel moves between; Start also places the panel at the start
	/// marker.
	/// </summary>
	public RectTransform rewardupStart;
	public RectTransform rewardupEnd;
	public RectTransform rewardupBgParts;
	public RectTransform rewardupBgStart;
	public RectTransform rewardupBgEnd;
	public float rankupInSec;
	public float rankupStopIntervalSec;
}
