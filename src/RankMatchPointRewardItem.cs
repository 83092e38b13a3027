/*
 * Shows one rank match point reward from the repository's rankMatchPointReward list: item icon,
 * point threshold text, name with count, and a got mark from IsGet. Only ItemType 2 and 6 show the
 * icon and keep the button enabled. OnClick then opens a card detail dialog for type 2, or a
 * reward detail list otherwise.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RankMatchPointRewardItem : MonoBehaviour, IScrollItem
{
	[SerializeField]
	private Image _itemImg;

	[SerializeField]
	private Image _icon;

	[SerializeField]
	private GameObject _getIcon;

	[SerializeField]
	private Text _pointText;

	[SerializeField]
	private Text _itemName;

	[SerializeField]
	private Button _button;

	private MultiBattleRankMatchPointRewardModel _modelCache;

	private void Start()
	{
		_button.OnClickAsObservable().Subscribe(delegate
		{
			OnClick();
		}).AddTo(base.gameObject);
	}

	public void UpdateItem(int index)
	{
		_modelCache = SingletonMonoBehaviour<UserDataRepository>.Instance.rankMatchPointReward[index];
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_itemImg, _modelCache.ItemType, _modelCache.ItemId).Subscribe();
		_pointText.text = string.Format("{0}pt以上で獲得", _modelCache.Point);
		_itemName.text = $"{_modelCache.ItemName} x{_modelCache.Num}";
		_getIcon.SetActive(_modelCache.IsGet);
		// Disabling the Button component stops its clicks, so OnClick runs only for types 2 and 6.
		switch (_modelCache.ItemType)
		{
		case 2:
		case 6:
			_icon.gameObject.SetActive(value: true);
			_button.enabled = true;
			break;
		default:
			_icon.gameObject.SetActive(value: false);
			_button.enabled = false;
			break;
		}
	}

	private void OnClick()
	{
		if (_modelCache.ItemType == 2)
		{
			MasterCardModel cardMaster = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.FirstOrDefault((MasterCardModel x) => x.CardId == _modelCache.ItemId);
			// PickupCards on the shared displayingGacha is overwritten with this one card id
			// before the dialog opens.
			SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.PickupCards = new int[1]
			{
				cardMaster.CardId
			};
			SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.CardDetail, new CardDetailDialogData
			{
				displayType = CardItemBase.DisplayType.GachaContentPickup,
				cardMaster = cardMaster
			});
		}
		else
		{
			// Title masters whose RewardGroupId equals ItemId are listed, and no match gives an
			// empty array.
			SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.RewardDetail, new RewardDetailDialogData
			{
				models = (from x in SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterTitles
					where x.RewardGroupId == _modelCache.ItemId
					select x).ToArray()
			});
		}
	}
}
