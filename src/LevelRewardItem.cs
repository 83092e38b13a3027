/*
 * Fills one level reward row from displayingLevels with a localized level title, the item name
 * with its count, and the item's icon.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class LevelRewardItem : MonoBehaviour, IScrollItem
{
	[SerializeField]
	private Text _title;

	[SerializeField]
	private Text _reward;

	[SerializeField]
	private Image _rewardItem;

	private void Start()
	{
	}

	public void UpdateItem(int index)
	{
		// index addresses the repository's displayingLevels list.
		MasterUserLevelModel masterUserLevelModel = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingLevels[index];
		_title.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("LevelText_Reward"), masterUserLevelModel.Level);
		// Name and count are joined with no space, so name A with Num 3 reads Ax3.
		_reward.text = $"{masterUserLevelModel.ItemName}x{masterUserLevelModel.Num}";
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_rewardItem, masterUserLevelModel.ItemType, masterUserLevelModel.ItemId).Subscribe();
	}
}
