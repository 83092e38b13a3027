/*
 * Shows the rank-match outcome after a multiplayer battle: the points gained, a slider toward the
 * next point reward, a slider toward the next rank or the god-rank standing, and a reward panel.
 * SetReceivableData supplies winner and alreadyRankup, which Display reads when OnShowStart runs.
 * Display fills the UI from the shared UserDataRepository and MasterDataRepository. On the first
 * pass it runs the slider animations before revealing Next. Each Next press steps pointRewardIndex
 * through the earned reward items; after the last one it opens either the rank-up page, which
 * reopens this page with alreadyRankup set, or the multi result page.
 */
using Assets;
using DG.Tweening;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BattleResultRankmatchPage : PagePresenter, IDataReceiver
{
	[SerializeField] private Button _next;
	[SerializeField] private BattleResultRankmatchUI resultUI;

	/// <summary>
	/// Only passed along in the next page's data; nothing on this page displays it.
	/// </summary>
	private bool winner = false;
	/// <summary>
	/// True on the second pass. On the first pass Next checks for a rank change once the earned
	/// rewards are shown, and goes straight to the multi result page when none happened.
	/// </summary>
	private bool alreadyRankup = false; // 以前にランクアップ画面を表示されていたか
	/// <summary>
	/// Points before and after the match, set in SetInfo; their difference is the gain shown, and
	/// both bound the slider tweens.
	/// </summary>
	private int beforeRankupPt = 0;
	private int afterRankupPt = 0;
	/// <summary>
	/// Index of the earned point reward on display; it starts at 0 and each Next press moves it one
	/// forward.
	/// </summary>
	private int pointRewardIndex = 0;
	/// <summary>
	/// Item names with at least this many characters get a line break before the count in
	/// SetRewardItem.
	/// </summary>
	private const int limitLineWardNum = 10;

	private void Start()
	{
		// Without the button no click handler is subscribed, so the page offers no way forward.
		if (_next == null)
		{
			Debug.LogError("_next == null");
			return;
		}

		SetNextButton();
	}

	private void SetNextButton()
	{
		// The model is read once, when the subscription is made; the handler's reward checks use
		// this instance, while IsRankup reads the repository again.
		MultiBattleRankMatchResultModel rankMatchResultModel = UserDataRepository.Instance.rankMatchResultModel;
		_next.OnClickAsObservable().Subscribe(_ =>
		{
			// Example with three earned items: the page opens on item 0, presses move to 1 and 2,
			// and the third press reaches 3, fails the check below and leaves the page.
			pointRewardIndex++;

			if (rankMatchResultModel.PointRewardItems != null && pointRewardIndex < rankMatchResultModel.PointRewardItems.Length)
			{
				// SetRankmatchReward reads the now-incremented pointRewardIndex, so this shows the
				// next earned item in place.
				SetRankmatchReward(rankMatchResultModel.PointRewardItems, rankMatchResultModel.NextPointRewardItem);
					
				StartCoroutine(RankmatchRewardAnim());
				return;
			}

			if (!alreadyRankup && IsRankup(UserDataRepository.Instance.rankMatchResultModel))
			{
				// winner is handed over so the rank-up page can give it back when it reopens this
				// page.
				UIManager.Instance.ShowPage(Page.BattleResultRankup, false, new BattleResultRankupPageData
				{
					winner = winner,
				});
			}
			else
			{
				UIManager.Instance.ShowPage(Page.BattleResultMulti, false, new BattleResultMultiPageData
				{
					alreadyLevelup = false,
					winner = winner,
				});
			}
		})
		.AddTo(gameObject);
	}

	private void Display()
	{
		// On the second pass Next is usable at once; on the first it stays hidden until
		// PageAnimation ends.
		_next.gameObject.SetActive(alreadyRankup);

		MultiBattleRankMatchResultModel rankMatchResultModel = UserDataRepository.Instance.rankMatchResultModel;
		MasterRankMatchPointRewardModel[] pointRewardModel = MasterDataRepository.Instance.master.MasterRankMatchPointRewards;
		SetInfo(rankMatchResultModel, pointRewardModel);

		if (!alreadyRankup)
		{
			StartCoroutine(PageAnimation());
		}
	}

	private bool IsRankup(MultiBattleRankMatchResultModel rankMatchResultModel)
	{
		// For god rank a smaller number is a better standing, so only a drop in the number counts,
		// e.g. 12 to 5; otherwise any difference in Rank or Title between before and after counts.
		if (rankMatchResultModel.IsGodRank(false))
		{
			if (rankMatchResultModel.AfterGodRank < rankMatchResultModel.BeforeGodRank)
				return true;
		}
		else
		{
			if (rankMatchResultModel.BeforeMultiData.Rank != rankMatchResultModel.AfterMultiData.Rank)
				return true;

			if (rankMatchResultModel.BeforeMultiData.Title != rankMatchResultModel.AfterMultiData.Title)
				return true;
		}

		return false;
	}

	private void SetInfo(MultiBattleRankMatchResultModel rankMatchResultModel, MasterRankMatchPointRewardModel[] pointRewardModel)
	{
		beforeRankupPt = rankMatchResultModel.BeforeMultiData.Point;
		afterRankupPt = rankMatchResultModel.AfterMultiData.Point;

		// The first pass starts from the before points so the sliders can animate upward; the
		// second pass starts from the after points so they open at their final state.
		int startPoint = alreadyRankup ? afterRankupPt : beforeRankupPt;

		// Example: 120 points before and 150 after shows 30pt.
		resultUI.rankmatchPt.text = (afterRankupPt - beforeRankupPt).ToString() + "pt";
		SetRankmatchCurrentPtText(startPoint);
		SetRankMatchSlider(pointRewardModel, startPoint);
		SetRankupSlider(rankMatchResultModel, startPoint);

		var rankIconDispTitle = alreadyRankup ? rankMatchResultModel.AfterMultiData.Title : rankMatchResultModel.BeforeMultiData.Title;
		var rankIconDispRank = alreadyRankup ? rankMatchResultModel.AfterMultiData.Rank : rankMatchResultModel.BeforeMultiData.Rank;
		// A GOD title has one icon keyed by title alone, Rank/GOD.png; other titles add the rank,
		// as Rank/{Title}_{Rank}.png.
		var addressableKey = rankIconDispTitle.Equals("GOD") ? string.Format("Rank/{0}.png", rankIconDispTitle) : string.Format("Rank/{0}_{1}.png", rankIconDispTitle, rankIconDispRank);
		AssetLoader.Instance.SetTextureAsObservable(addressableKey, ImageSize.UnSpecified, resultUI.rankIcon).Subscribe();

		if (rankMatchResultModel.IsGodRank(alreadyRankup))
		{
			resultUI.godRankNum.Clear();
			// The standing drawn follows the same side as startPoint: after on the second pass,
			// before on the first.
			resultUI.godRankNum.Draw(alreadyRankup ? rankMatchResultModel.AfterGodRank : rankMatchResultModel.BeforeGodRank);
		}

		// With index 0 this shows the first earned item, or on the second pass the next reward or
		// the already-obtained panel.
		SetRankmatchReward(rankMatchResultModel.PointRewardItems, rankMatchResultModel.NextPointRewardItem);
	}

	private void SetRankMatchSlider(MasterRankMatchPointRewardModel[] pointRewardModel, int startPoint)
	{
		resultUI.rankmatchPtSliderCount.text = startPoint.ToString();
		resultUI.rankmatchPtSlider.value = startPoint;

		// リアルタイムで表示したいポイント報酬が変わっていく可能性があるので、pointRewardIndex - 1から調べる
		MasterRankMatchPointRewardModel targetRewardModel = null;
		MasterRankMatchPointRewardModel nextRewardModel = null;
		// Since currentIndex starts one below pointRewardIndex, the first entry whose Point
		// exceeds startPoint raises it to pointRewardIndex and ends the loop, so the target is
		// that first entry and the lower bound is the array entry just before it.
		int currentIndex = pointRewardIndex - 1;
		for (int i = 0; i < pointRewardModel.Length; i++)
		{
			if (startPoint < pointRewardModel[i].Point)
			{
				if (targetRewardModel == null)
				{
					targetRewardModel = pointRewardModel[i];
					currentIndex++;
				}
				else if (targetRewardModel.Point < pointRewardModel[i].Point)
				{
					targetRewardModel = pointRewardModel[i];
					currentIndex++;
				}

				if (currentIndex == pointRewardIndex)
				{
					if (1 <= i)
						nextRewardModel = pointRewardModel[i - 1];

					break;
				}
			}
		}

		// Example: reward points 100, 200, 300 and startPoint 150 stop at 200, giving a 100 to 200
		// slider; a startPoint of 300 or more finds no target, so the max shows - and maxValue 0
		// makes RankmatchSliderAnim skip.
		resultUI.rankmatchPtSliderMax.text = targetRewardModel != null ? targetRewardModel.Point.ToString() : "-";
		resultUI.rankmatchPtSlider.minValue = nextRewardModel != null ? nextRewardModel.Point : 0;
		resultUI.rankmatchPtSlider.maxValue = targetRewardModel != null ? targetRewardModel.Point : 0;

		// With no reward left above the start no animation will run, so the counters jump straight
		// to the final points.
		if (targetRewardModel == null)
		{
			resultUI.rankmatchPtSliderCount.text = afterRankupPt.ToString();
			SetRankmatchCurrentPtText(afterRankupPt);
		}
	}

	private void SetRankupSlider(MultiBattleRankMatchResultModel rankMatchResultModel, int startPoint)
	{
		// GODの人はGODスライダーを出す
		var sliderInfoTitle = alreadyRankup ? rankMatchResultModel.AfterMultiData.Title : rankMatchResultModel.BeforeMultiData.Title;
		var godRank = sliderInfoTitle.Equals("GOD");
		SetDispRankupSlider(godRank);
		// For god rank the slider is zeroed, which also makes RankupSliderAnim skip, and only the
		// previous rank's points are shown, with - when that value is 0.
		if (godRank)
		{
			resultUI.godRankPtCount.text = rankMatchResultModel.PrevRankPoint == 0 ? "-" : rankMatchResultModel.PrevRankPoint.ToString();
			resultUI.rankupPtSlider.value = 0;
			resultUI.rankupPtSlider.minValue = 0;
			resultUI.rankupPtSlider.maxValue = 0;
		}
		else
		{
			MasterRankMatchRankModel[] rankModels = MasterDataRepository.Instance.master.MasterRankMatchRanks;

			// 1つ上のランクを取得する
			int nextRankPoint = 0;
			int currentRankPoint = 0;
			// The loop has no break, so the last entry above startPoint wins and the entry after
			// it gives the lower bound: with points listed 500, 300, 100, 0 and startPoint 150 the
			// slider runs 100 to 300. If no entry exceeds startPoint, both stay 0 and the
			// animation is skipped.
			for (int i = 0; i < rankModels.Length; i++)
			{
				if (startPoint < rankModels[i].Point)
				{
					nextRankPoint = rankModels[i].Point;
					if (i + 1 < rankModels.Length)
						currentRankPoint = rankModels[i + 1].Point;
				}
			}

			resultUI.rankupPtSliderMax.text = nextRankPoint.ToString();
			resultUI.rankupPtSliderCount.text = startPoint.ToString();
			resultUI.rankupPtSlider.minValue = currentRankPoint;
			resultUI.rankupPtSlider.maxValue = nextRankPoint;
			resultUI.rankupPtSlider.value = startPoint;
		}
	}

	private void SetDispRankupSlider(bool godRank)
	{
		// The god-rank count and label are shown, or the normal count, max and slash, never both.
		resultUI.godRankPtCount.gameObject.SetActive(godRank);
		resultUI.godRankText.gameObject.SetActive(godRank);

		resultUI.rankupText.gameObject.SetActive(!godRank);
		resultUI.rankupPtSliderCount.gameObject.SetActive(!godRank);
		resultUI.rankupPtSliderMax.gameObject.SetActive(!godRank);
		resultUI.rankupPtSliderSlash.gameObject.SetActive(!godRank);
	}

	private void SetRankmatchCurrentPtText(int point)
	{
		resultUI.rankmatchCurrentPt.text = "(現在:" + point.ToString() + "pt)";
	}

	private void SetRankmatchReward(UserRewardItem[] getRewardItems, UserRewardItem nextRewardItem)
	{
		if (!alreadyRankup && getRewardItems != null && pointRewardIndex < getRewardItems.Length)
		{
			var rewardItem = getRewardItems[pointRewardIndex];
			SetRewardItem(rewardItem);
		}
		else if (nextRewardItem == null)
		{
			// パネル獲得済み表示
			resultUI.rewardAlreadyGet.gameObject.SetActive(true);
			resultUI.rewardIcon.gameObject.SetActive(false);
			resultUI.rewardName.gameObject.SetActive(false);
			resultUI.getIcon.gameObject.SetActive(false);
		}
		else
		{
			// 次報酬
			SetRewardItem(nextRewardItem);
		}
	}

	private void SetRewardItem(UserRewardItem rewardItem)
	{
		resultUI.rewardName.text = rewardItem.ItemName;
		// Example: a 12-character name gets the count on its own second line.
		if (limitLineWardNum <= rewardItem.ItemName.Length)
			resultUI.rewardName.text += "\n";
		resultUI.rewardName.text += "　×" + rewardItem.ItemNum.ToString();
		AssetLoader.Instance.SetTextureAsObservable(resultUI.rewardIcon, rewardItem.ItemType, rewardItem.ItemId).Subscribe();
	}

	private IEnumerator PageAnimation()
	{
		// Each step waits out its tweens, so the sliders play one after another and Next appears
		// only after the last one.
		yield return RankmatchSliderAnim();

		if (IsGetRankmatchReward(pointRewardIndex))
			yield return RankmatchRewardAnim();

		yield return RankupSliderAnim();

		_next.gameObject.SetActive(true);
	}

	private IEnumerator RankmatchSliderAnim()
	{
		// Skips when no points were gained or the slider has no target. The tweens stop at the
		// slider max: from 150 toward 250 against a max of 200 they end at 200, so the counter
		// never passes the reward threshold.
		if (beforeRankupPt >= afterRankupPt || resultUI.rankmatchPtSlider.maxValue == 0)
			yield break;

		CRISoundPlayer.Instance.PlaySe("SE_31");
		DOTween.To(() => resultUI.rankmatchPtSlider.value, x => resultUI.rankmatchPtSlider.value = x, Mathf.Min(afterRankupPt, (int)resultUI.rankmatchPtSlider.maxValue), resultUI.sliderSec);
		// beforeRankupPt is only read as the start value; the setter writes text, so the field
		// itself stays unchanged.
		DOTween.To(() => beforeRankupPt, x =>
		{
			resultUI.rankmatchPtSliderCount.text = x.ToString();
			SetRankmatchCurrentPtText(x);
		}, Mathf.Min(afterRankupPt, (int)resultUI.rankmatchPtSlider.maxValue), resultUI.sliderSec);

		// The wait matches the tween length, so the caller's next step starts after both tweens
		// finish.
		yield return new WaitForSeconds(resultUI.sliderSec);
	}

	private bool IsGetRankmatchReward(int rewardIndex)
	{
		var rankMatchResultModel = UserDataRepository.Instance.rankMatchResultModel;

		// A null item list counts as no reward earned.
		if (rankMatchResultModel.PointRewardItems != null && rewardIndex < rankMatchResultModel.PointRewardItems.Length)
			return true;

		return false;
	}

	private IEnumerator RankmatchRewardAnim()
	{
		yield break;
	}

	private IEnumerator RankupSliderAnim()
	{
		// Same pattern as RankmatchSliderAnim, for the rank slider; here the count updates only
		// the slider text, not the current-points line.
		if (beforeRankupPt >= afterRankupPt || resultUI.rankupPtSlider.maxValue == 0)
			yield break;

		CRISoundPlayer.Instance.PlaySe("SE_31");
		DOTween.To(() => resultUI.rankupPtSlider.value, x => resultUI.rankupPtSlider.value = x, Mathf.Min(afterRankupPt, (int)resultUI.rankupPtSlider.maxValue), resultUI.sliderSec);
		DOTween.To(() => beforeRankupPt, x => resultUI.rankupPtSliderCount.text = x.ToString(), Mathf.Min(afterRankupPt, (int)resultUI.rankupPtSlider.maxValue), resultUI.sliderSec);

		yield return new WaitForSeconds(resultUI.sliderSec);
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();

		Display();
	}

	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		// Expects BattleResultRankmatchPageData; any other type makes the as-cast null and the
		// field read throw.
		winner = (data as BattleResultRankmatchPageData).winner;
		alreadyRankup = (data as BattleResultRankmatchPageData).alreadyRankup;
	}
}

/// <summary>
/// Serializable so its references and timings can be assigned as one group on the page in the Unity
/// inspector.
/// </summary>
[System.Serializable]
public class BattleResultRankmatchUI
{
	public Image rewardIcon;
	public Text rewardName;
	public Text rewardAlreadyGet;

	public Text rankmatchPt;
	public Text rankmatchCurrentPt;
	public Text rankmatchPtSliderCount;
	public Text rankmatchPtSliderMax;
	public Slider rankmatchPtSlider;
	public Text rankupPtSliderCount;
	public Text rankupPtSliderMax;
	public Slider rankupPtSlider;
	public Text rankupPtSliderSlash;
	public Text godRankPtCount;
	/// <summary>
	/// Length in seconds of each slider tween and of the wait after it.
	/// </summary>
	public float sliderSec;

	public Image rankIcon;
	public Text rankupText;
	public Text godRankText;
	public RankNumberItem godRankNum;

	/// <summary>
	/// Hidden along with the reward icon and name when the already-obtained text is shown.
	/// </summary>
	public Image getIcon;
	public ParticleSystem getEffect;
	public float getSec;
}
