/*
 * Lists one title from the parent dialog's models next to a fixed icon of item type 6 and id 0.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RewardDetailItem : MonoBehaviour, IScrollItem
{
	[SerializeField]
	private RewardDetailDialog _parent;

	[SerializeField]
	private Image _icon;

	[SerializeField]
	private Text _itemName;

	public void UpdateItem(int index)
	{
		SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_icon, 6, 0).Subscribe();
		// Formatting with no arguments still treats braces in Title as format syntax.
		_itemName.text = string.Format(_parent.models[index].Title, new object[0]);
	}
}
