/*
 * Feeds InfiniteScroll item updates to IScrollItem components for a limited count of data entries.
 * OnPostSetupItems rebinds the scroll's update event to OnUpdateItem, sets elastic movement and
 * sizes the content to itemScale times max. OnUpdateItem shows and updates items with indices 0 to
 * max-1 and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemControllerLimitedEx : UIBehaviour, IInfiniteScrollSetup
{
	#region cache

	/// <summary>
	/// IScrollItem List
	/// </summary>
	private Dictionary<GameObject, IScrollItem> _itemCeche = new Dictionary<GameObject, IScrollItem>();

	/// <summary>
	/// InfiniteScroll
	/// </summary>
	private InfiniteScroll _infiniteScrollCache;

	/// <summary>
	/// RectTransform
	/// </summary>
	private RectTransform _rectTransformCache;

	#endregion cache

	#region member

	/// <summary>
	/// 要素個数
	/// </summary>
	public int max = 30;

	#endregion member

	#region IInfiniteScrollImpl

	public void OnPostSetupItems()
	{
		var infiniteScroll = _infiniteScrollCache ?? (_infiniteScrollCache = GetComponent<InfiniteScroll>());

		// Removing all listeners first keeps repeated calls from binding OnUpdateItem more than
		// once.
		infiniteScroll.onUpdateItem.RemoveAllListeners();
		infiniteScroll.onUpdateItem.AddListener(OnUpdateItem);
		transform.parent.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;

		var rectTransform = _rectTransformCache ?? (_rectTransformCache = GetComponent<RectTransform>());
		var sizeDelta = rectTransform.sizeDelta;
		if (infiniteScroll.direction == InfiniteScroll.Direction.Horizontal)
		{
			// E.g. itemScale 120 with max 30 makes the content 3600 long on the scrolling axis.
			sizeDelta.x = infiniteScroll.itemScale * max;
		}
		else if (infiniteScroll.direction == InfiniteScroll.Direction.Vertical)
		{
			sizeDelta.y = infiniteScroll.itemScale * max;
		}
		rectTransform.sizeDelta = sizeDelta;
	}

	/// <summary>
	/// itemIndex is the data index of the item.
	/// </summary>
	public void OnUpdateItem(int itemIndex, GameObject obj)
	{
		// 領域外では非表示
		if ((itemIndex < 0) || (itemIndex >= max))
		{
			obj.SetActive(false);
		}
		else
		{
			// 領域内
			obj.SetActive(true);

			// アイテムのキャッシュ
			if (!_itemCeche.ContainsKey(obj))
			{
				_itemCeche.Add(obj, obj.GetComponentInChildren<IScrollItem>());
			}

			var scrollItemController = _itemCeche[obj];

			// UI更新
			scrollItemController.UpdateItem(itemIndex);
		}
	}

	#endregion IInfiniteScrollImpl
}
