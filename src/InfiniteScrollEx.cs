/*
 * Extends InfiniteScroll so the item list can be reset to a new count and the parent ScrollRect
 * position can be set. RefreshItems lays the pooled items out again from position zero and hands
 * each to ItemControllerLimitedEx by slot, which hides slots at or past max; the controller then
 * resizes the content.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ItemControllerLimitedEx))]
public class InfiniteScrollEx : InfiniteScroll
{
	#region cache

	ItemControllerLimitedEx _controllerCache;
	ScrollRect _scrollRectCache;

	#endregion;

	#region method

	/// <summary>
	/// リスト更新
	/// </summary>
	public void RefreshItems(int max)
	{
		// 手前に引っ張っていると最初以外表示されなくなることへの暫定対応
		diffPreFramePosition = 0;
		currentItemNo = 0;

		var controller = _controllerCache ?? (_controllerCache = GetComponent<ItemControllerLimitedEx>());

		controller.max = max;

		// Items are placed from the start: vertical item i sits at y = -itemScale*i, horizontal at
		// x = itemScale*i, e.g. itemScale 100 puts item 2 at -200.
		var compareList = itemList.ToArray();

		for (var i = 0; i < compareList.Length; i++)
		{
			compareList[i].anchoredPosition = (direction == Direction.Vertical)
				? new Vector2(0, -itemScale * i) : new Vector2(itemScale * i, 0);
			controller.OnUpdateItem(i, compareList[i].gameObject);
		}

		controller.OnPostSetupItems();
	}

	/// <summary>
	/// 0表示位置リフレッシュ
	/// </summary>
	public void ResetNormalizedPosition()
	{
		// The ScrollRect is found on the parent once and cached; vertical uses 1 for the top,
		// horizontal uses 0 for the left.
		var scrollRect = _scrollRectCache ?? (_scrollRectCache =transform.parent.GetComponent<ScrollRect>());

		if (direction == Direction.Horizontal)
			scrollRect.horizontalNormalizedPosition = 0;
		else if (direction == Direction.Vertical)
			scrollRect.verticalNormalizedPosition = 1;
	}

	/// <summary>
	/// 指定した位置の表示位置を設定
	/// </summary>
	/// <param name="normalizedPosition"></param>
	public void SetNotmalizedPosition(float normalizedPosition)
	{
		var scrollRect = _scrollRectCache ?? (_scrollRectCache =transform.parent.GetComponent<ScrollRect>());

		if (direction == Direction.Horizontal)
			scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(normalizedPosition);
		else if (direction == Direction.Vertical)
			scrollRect.verticalNormalizedPosition = Mathf.Clamp01(normalizedPosition);
	}
	#endregion
}
