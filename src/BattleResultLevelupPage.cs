/*
 * Steps through level-up rewards one level at a time. On show, Display plays a sound and picks the
 * story result or the rank-match result based on IsPlayingQuest. It resets currentLevelIndex,
 * records afterLevel, shows the reward at index 0 and starts a looping pulse on the background.
 * Each Next click advances the index. While BeforeLevel plus the index is below afterLevel, the
 * next reward is shown. Otherwise control passes to the story or multi result page with
 * alreadyLevelup set and the winner flag received through SetReceivableData.
 */
using Assets;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BattleResultLevelupPageData : ReceivableDataBase
{
	/// <summary>
	/// Win flag that this page only forwards to the next result page.
	/// </summary>
	public bool winner;
}

public class BattleResultLevelupPage : PagePresenter, IDataReceiver
{
	[SerializeField]	Button _next;
	[SerializeField]	Image rewardImage;
	[SerializeField]	Text rewardText;
	[SerializeField]	RectTransform levelupBgRect;
	[SerializeField]	float levelupBgAnimScale;
	[SerializeField]	float levelupBgAnimSec;
	bool winner;
	Sequence titleAnimSeq;
	/// <summary>
	/// Offset from BeforeLevel of the level whose reward is on screen, and also the LevelUpReward
	/// index.
	/// </summary>
	int currentLevelIndex;
	int afterLevel;

	/// <summary>
	/// Item names at least this many characters long push the count onto a second line.
	/// </summary>
	const int limitLineWardNum = 10;

	void Start()
	{
		SetNextButton();
	}

	void SetNextButton()
	{
		_next.OnClickAsObservable().Subscribe(_ =>
		{
			NextButtonOnClick();

		}).AddTo(gameObject);
	}

	void NextButtonOnClick()
    {
		// Example with BeforeLevel 5 and afterLevel 7: reward 0 is shown on display. The first
		// click makes the index 1, and 6 < 7 shows reward 1. The second click makes the index 2,
		// and 7 < 7 fails, so the result page opens.
		currentLevelIndex++;
		if (UserDataRepository.Instance.IsPlayingQuest())
        {
			var storyResultModel = UserDataRepository.Instance.storyBattleResult;
			if (storyResultModel.Result.BeforeLevel + currentLevelIndex < afterLevel)
            {
				SetRewardItemInfo(storyResultModel);
            }
            else
            {
				// alreadyLevelup true tells the story page not to send the player back here.
				UIManager.Instance.ShowPage(Page.BattleResultStory, false, new BattleResultStoryPageData { winner = winner, alreadyLevelup = true });
			}
        }
        else
        {
			var rankMatchResultModel = UserDataRepository.Instance.rankMatchResultModel;
			if (rankMatchResultModel.BeforeLevel + currentLevelIndex < afterLevel)
			{
				SetRewardItemInfo(rankMatchResultModel);
			}
			else
			{
				// The multi page reads alreadyLevelup true and shows the after level with its Next
				// button.
				UIManager.Instance.ShowPage(Page.BattleResultMulti, false, new BattleResultMultiPageData { winner = winner, alreadyLevelup = true });
			}
		}
		
	}

	void Display()
	{
		//audio
		Assets.CRISoundPlayer.Instance.PlaySe("SE_15");
		if (UserDataRepository.Instance.IsPlayingQuest())
        {
			UserStoryBattleResultModel storyResultModel = UserDataRepository.Instance.storyBattleResult;
			SetInfo(storyResultModel);
		}
        else
        {
			MultiBattleRankMatchResultModel rankMatchResultModel = UserDataRepository.Instance.rankMatchResultModel;
			SetInfo(rankMatchResultModel);
		}
		PageAnimation();
	}

	void SetInfo(UserStoryBattleResultModel storyResultModel)
	{
		currentLevelIndex = 0;
		// With no result, afterLevel is 0 and no reward is shown.
		if (storyResultModel == null)
		{
			afterLevel = 0;
			return;
		}

		afterLevel = storyResultModel.Result.AfterLevel;

		SetRewardItemInfo(storyResultModel);
	}

	void SetInfo(MultiBattleRankMatchResultModel rankMatchResultModel)
	{
		currentLevelIndex = 0;
		if (rankMatchResultModel == null)
		{
			afterLevel = 0;
			return;
		}

		afterLevel = rankMatchResultModel.AfterLevel;

		SetRewardItemInfo(rankMatchResultModel);
	}

	void SetRewardItemInfo(UserStoryBattleResultModel storyResultModel)
    {
		if (storyResultModel == null) return;

		// A missing reward array or an index past its end leaves only the text cleared. The image
		// keeps whatever texture it already had.
		if (storyResultModel.Result.LevelUpReward != null && currentLevelIndex < storyResultModel.Result.LevelUpReward.Length)
        {
			var rewardItem = storyResultModel.Result.LevelUpReward[currentLevelIndex];
			SetLevelupRewardItem(rewardItem);
        }
        else
        {
			rewardText.text = string.Empty;
        }
	}

	void SetRewardItemInfo(MultiBattleRankMatchResultModel rankMatchResultModel)
	{
		if (rankMatchResultModel == null) return;

		if (rankMatchResultModel.LevelUpReward != null && currentLevelIndex < rankMatchResultModel.LevelUpReward.Length)
		{
			var rewardItem = rankMatchResultModel.LevelUpReward[currentLevelIndex];
			SetLevelupRewardItem(rewardItem);
		}
		else
		{
			rewardText.text = string.Empty;
		}
	}

	void SetLevelupRewardItem(UserRewardItem rewardItem)
	{
		rewardText.text = rewardItem.ItemName;
		if (limitLineWardNum <= rewardItem.ItemName.Length)
		{
			rewardText.text += "\n";
		}
		rewardText.text += "\u3000×" + rewardItem.ItemNum.ToString();
		AssetLoader.Instance.SetTextureAsObservable(rewardImage, rewardItem.ItemType, rewardItem.ItemId).Subscribe();
	}

	void PageAnimation()
	{
		titleAnimSeq = DOTween.Sequence();
		titleAnimSeq
			.Append(levelupBgRect.DOScale(levelupBgAnimScale, levelupBgAnimSec))
			.Append(levelupBgRect.DOScale(1f, levelupBgAnimSec))
			.SetLoops(-1);
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();
		Display();
	}

	protected override void OnHideComplete()
	{
		base.OnHideComplete();
		// The endless sequence must be killed here, since each Display creates a new one.
		titleAnimSeq.Kill();
	}

	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		// Only the winner flag is kept from the received data.
		winner = (data as BattleResultLevelupPageData).winner;
	}
}
