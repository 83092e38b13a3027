/*
 * Shows the rank-match level and experience bar. On the first pass (alreadyLevelup false), Display
 * shows the before level, hides Next and animates the bar from BeforeExp toward AfterExp. When
 * that tween completes it opens the level-up page, which later shows this page again with
 * alreadyLevelup true. The second pass shows the after level and the Next button. Next leads to
 * the campaign page or the follow-friend page. If there is no level gain, the first pass marks
 * itself done at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
public class BattleResultMultiPageData : ReceivableDataBase
{
	public bool winner;
	/// <summary>
	/// True when the page is opened again from the level-up page.
	/// </summary>
	public bool alreadyLevelup;
}
public class BattleResultMustiPage : PagePresenter, IDataReceiver
{
	[SerializeField] UI_Button _next;
	[SerializeField] BattleResultMultiUI resultUI;
	bool winner;
	bool alreadyLevelup;
	int beforeExp;
	int afterExp;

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
		if (!alreadyLevelup)
		{
			UIManager.Instance.ShowPage(Page.BattleResultLevelup, true, new BattleResultLevelupPageData { winner = winner });
			return;
		}

		var rankMatchResultModel = UserDataRepository.Instance.rankMatchResultModel;
		// Campaign results go to the campaign page, and all others go to the follow-friend page.
		if (rankMatchResultModel.IsCampaign())
		{
			UIManager.Instance.ShowPage(Page.BattleResultCampaign);
		}
		else
		{
			UIManager.Instance.ShowPage(Page.BattleResultFollowFriend);
		}

	}

	void Display()
	{
		// Next stays hidden on the first pass unless there is no level gain.
		_next.gameObject.SetActive(alreadyLevelup);
		MultiBattleRankMatchResultModel rankMatchResultModel = UserDataRepository.Instance.rankMatchResultModel;
		SetInfo(rankMatchResultModel);
		if (!alreadyLevelup)
		{
			StartCoroutine(PageAnimation());

			// With no level gain, Next appears straight away. The exp animation still runs, but
			// its completion callback sees alreadyLevelup and does not open the level-up page.
			if (rankMatchResultModel.AfterLevel <= rankMatchResultModel.BeforeLevel)
			{
				alreadyLevelup = true;
				_next.gameObject.SetActive(true);
			}
		}
	}

	void SetInfo(MultiBattleRankMatchResultModel rankMatchResultModel)
	{
		// The first pass shows the before level and the return pass shows the after level.
		int level = alreadyLevelup ? rankMatchResultModel.AfterLevel : rankMatchResultModel.BeforeLevel;
		resultUI.level.text = level.ToString();

		MasterUserLevelModel masterLevel = null;
		// MasterUserLevels is indexed by level. An out-of-range level leaves maxExp 0, shows the
		// max as "-" and sets the slider max to 0, which makes ExpUpAnim skip.
		if (level < MasterDataRepository.Instance.master.MasterUserLevels.Length)
        {
			masterLevel = MasterDataRepository.Instance.master.MasterUserLevels[level];
		}

		int maxExp = masterLevel != null ? masterLevel.TotalExp : 0;
		beforeExp = rankMatchResultModel.BeforeExp;
		// afterExp is capped at the level's TotalExp. With TotalExp 500 and AfterExp 620 it
		// becomes 500, so the bar fills to full.
		afterExp = Mathf.Min(rankMatchResultModel.AfterExp, maxExp);
		resultUI.levelExpSliderMax.text = masterLevel != null ? maxExp.ToString() : "-";

		resultUI.expSlider.minValue = masterLevel != null ? masterLevel.GetMinExp() : 0;
		resultUI.expSlider.maxValue = maxExp;
		resultUI.expSlider.value = alreadyLevelup ? afterExp : beforeExp;

		resultUI.levelExpSliderCount.text = alreadyLevelup ? afterExp.ToString() : beforeExp.ToString();

		AssetLoader.Instance.SetTextureAsObservable(rankMatchResultModel.Banner, ImageSize.UnSpecified, resultUI.banner).Subscribe();
	}

	IEnumerator PageAnimation()
	{
		yield return ExpUpAnim();
	}

	IEnumerator ExpUpAnim()
	{
		// When there is no gain or no level data, there is no animation and no chain to the
		// level-up page.
		if (beforeExp >= afterExp || resultUI.expSlider.maxValue == 0f)
			yield break;

		//audio
		Assets.CRISoundPlayer.Instance.PlaySe("SE_31");

		// The slider tweens to the capped afterExp over sliderSec. On completion it opens the
		// level-up page while still on the first pass.
		DOTween.To(() => resultUI.expSlider.value, (x) => resultUI.expSlider.value = x, Mathf.Min(afterExp, resultUI.expSlider.maxValue), resultUI.sliderSec)
			.OnComplete(() =>
			{
				if (!alreadyLevelup)
					UIManager.Instance.ShowPage(Page.BattleResultLevelup, false, new BattleResultLevelupPageData { winner = winner });
			});
		// The counter text runs from beforeExp to the same capped target over the same duration.
		DOTween.To(() => beforeExp, (x) => resultUI.levelExpSliderCount.text = x.ToString(), Mathf.Min(afterExp, (int)resultUI.expSlider.maxValue), resultUI.sliderSec);
		// Waiting the tween duration makes PageAnimation finish together with the tweens.
		yield return new WaitForSeconds(resultUI.sliderSec);
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();
		Display();
	}

	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		winner = (data as BattleResultMultiPageData).winner;
		// Display relies on alreadyLevelup being set here before the page shows.
		alreadyLevelup = (data as BattleResultMultiPageData).alreadyLevelup;
	}
}

[Serializable]
public class BattleResultMultiUI
{
	public Text level;
	public Text levelExpSliderCount;
	public Text levelExpSliderMax;
	public Slider expSlider;
	/// <summary>
	/// Duration, in seconds, of both the slider tween and the counter tween.
	/// </summary>
	public float sliderSec;
	public Image banner;
}
