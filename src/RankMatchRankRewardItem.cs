/*
 * Fills one rank match ranking reward block from an array of reward models: the rank range and
 * each reward item. Only element 0 supplies the range, so an empty array fails at that index.
 * UpdateRankingReward draws the range as digit sprites over a fixed rank image, while
 * UpdateTitleReward resolves both ends to rank images from the repository's HierarchyList. Both
 * then fill one rewardList slot per model and start Wait to refresh the size fitter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RankMatchRankRewardItem : MonoBehaviour
{
	[SerializeField]
	private FixedSpriteDictionary _rankNumberlist;

	[SerializeField]
	private Image _itemImg;

	[SerializeField]
	private Image _rankImgTop;

	[SerializeField]
	private Image _rankImgBottom;

	[SerializeField]
	private GameObject _rankObject;

	[SerializeField]
	private Text _itemName;

	[SerializeField]
	private GameObject _rankTop;

	[SerializeField]
	private GameObject _rankBottom;

	[SerializeField]
	private ContentSizeFitter contentSizeFitter;

	[SerializeField]
	private List<GameObject> rewardList;

	/// <summary>
	/// Hides every child image, then writes one digit sprite per character at the same child index,
	/// skipping zeros until the first other digit; the last child always gets sprite key 10. With
	/// four children and 25, children 0 and 1 show 2 and 5, child 2 stays hidden and child 3 shows
	/// key 10. A number needs fewer digits than there are children, or its last digit lands on the
	/// last child and is overwritten; more digits than children throws.
	/// </summary>
	private void SetSpriteNumber(string intString, GameObject imagesParent)
	{
		bool skippingLeadingZeros = true;
		Image[] digitImages = (from x in imagesParent.Children()
			select x.GetComponent<Image>()).ToArray();
		foreach (Image image in digitImages)
		{
			image.gameObject.SetActive(value: false);
		}
		for (int j = 0; j < intString.Length; j++)
		{
			int digit = int.Parse(intString[j].ToString());
			if (skippingLeadingZeros && digit == 0 && j != digitImages.Length - 1)
			{
				digitImages[j].gameObject.SetActive(value: false);
				continue;
			}
			digitImages[j].sprite = _rankNumberlist.GetSprite(digit);
			digitImages[j].gameObject.SetActive(value: true);
			skippingLeadingZeros = false;
		}
		digitImages[digitImages.Length - 1].sprite = _rankNumberlist.GetSprite(10);
		digitImages[digitImages.Length - 1].gameObject.SetActive(value: true);
	}

	private IEnumerator Wait()
	{
		// Toggling the fitter across one end-of-frame wait and then calling SetLayoutVertical
		// recomputes the height after the reward slots and rank objects have changed.
		contentSizeFitter.enabled = false;
		yield return new WaitForEndOfFrame();
		contentSizeFitter.enabled = true;
		contentSizeFitter.SetLayoutVertical();
	}

	public void UpdateRankingReward(MultiBattleRankMatchRankRewardRankingModel[] model)
	{
		string path = "Rank/GOD.png";
		MultiBattleRankMatchRankRewardRankingModel[] rankingRewards = model;
		// Equal min and max hide the lower rank object, so only RankingMax shows; otherwise
		// RankingMin goes on the bottom number.
		if (rankingRewards[0].RankingMin == rankingRewards[0].RankingMax)
		{
			_rankObject.SetActive(value: false);
		}
		else
		{
			_rankObject.SetActive(value: true);
			SetSpriteNumber(rankingRewards[0].RankingMin.ToString(), _rankBottom);
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path, ImageSize.UnSpecified, _rankImgBottom).Subscribe();
		}
		StartCoroutine(Wait());
		SetSpriteNumber(rankingRewards[0].RankingMax.ToString(), _rankTop);
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path, ImageSize.UnSpecified, _rankImgTop).Subscribe();
		for (int i = 0; i < model.Length; i++)
		{
			// rewardList needs at least as many slots as model has entries, and slots past
			// model.Length are left as they were.
			rewardList[i].SetActive(value: true);
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(rewardList[i].GetComponentInChildren<Image>(), model[i].ItemType, model[i].ItemId).Subscribe();
			rewardList[i].GetComponentInChildren<Text>().text = string.Format("{0} x{1}", model[i].ItemName, model[i].Num);
		}
	}

	public void UpdateTitleReward(MultiBattleRankMatchRankRewardTitleModel[] model)
	{
		MultiBattleRankMatchRankRewardTitleModel[] _reward = model;
		MultiBattleRankMatchRankRewardHierarchyModel[] rankList = SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchRankReward.HierarchyList;
		if (_reward[0].HierarchyMin == _reward[0].HierarchyMax)
		{
			_rankObject.SetActive(value: false);
		}
		else
		{
			string path = string.Empty;
			_rankObject.SetActive(value: true);
			// Takes the first entry in list order whose hierarchy is at or below HierarchyMin;
			// HierarchyList must contain one, and if its hierarchy equals HierarchyMax the lower
			// object is hidden.
			MultiBattleRankMatchRankRewardHierarchyModel multiBattleRankMatchRankRewardHierarchyModel = (from h in rankList
				where h.hierarchy <= _reward[0].HierarchyMin
				select h).FirstOrDefault();
			if (multiBattleRankMatchRankRewardHierarchyModel.hierarchy == _reward[0].HierarchyMax)
			{
				_rankObject.SetActive(value: false);
			}
			else
			{
				if (multiBattleRankMatchRankRewardHierarchyModel.Title.Equals("GOD"))
				{
					path = $"Rank/{multiBattleRankMatchRankRewardHierarchyModel.Title}.png";
				}
				else
				{
					path = $"Rank/{multiBattleRankMatchRankRewardHierarchyModel.Title}_{multiBattleRankMatchRankRewardHierarchyModel.Rank}.png";
				}
				SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path, ImageSize.UnSpecified, _rankImgBottom).Subscribe();
			}
		}
		MultiBattleRankMatchRankRewardHierarchyModel multiBattleRankMatchRankRewardHierarchyModel2 = (from h in rankList
			where h.hierarchy == _reward[0].HierarchyMax
			select h).FirstOrDefault();
		string path2 = string.Empty;
		// An entry matching HierarchyMax must exist. GOD maps to Rank/GOD.png, and any other title
		// adds its Rank, so title X with rank 2 gives Rank/X_2.png.
		if (multiBattleRankMatchRankRewardHierarchyModel2.Title.Equals("GOD"))
		{
			path2 = $"Rank/{multiBattleRankMatchRankRewardHierarchyModel2.Title}.png";
		}
		else
		{
			path2 = $"Rank/{multiBattleRankMatchRankRewardHierarchyModel2.Title}_{multiBattleRankMatchRankRewardHierarchyModel2.Rank}.png";
		}
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(path2, ImageSize.UnSpecified, _rankImgTop).Subscribe();
		StartCoroutine(Wait());
		for (int i = 0; i < model.Length; i++)
		{
			rewardList[i].SetActive(value: true);
			SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(rewardList[i].GetComponentInChildren<Image>(), model[i].ItemType, model[i].ItemId).Subscribe();
			rewardList[i].GetComponentInChildren<Text>().text = string.Format("{0} x{1}", model[i].ItemName, model[i].Num);
		}
	}
}
