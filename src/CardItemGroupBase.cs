/*
 * Fills one row of card slots from a model array. The slots are this object's card children, and a
 * row index picks which run of models they show. Each UpdateItems overload only chooses the
 * SetInformation call, while SetChildren does the paging and hides slots past the end.
 */
using System;
using UnityEngine;

public abstract class CardItemGroupBase : MonoBehaviour
{
    /// <summary>
    /// Collected once, at first use, and by default only from active children; later changes to the
    /// children are not seen.
    /// </summary>
    private CardItemBase[] _childrenCache;
    protected CardItemBase[] _children
    {
        get { return _childrenCache ?? (_childrenCache = GetComponentsInChildren<CardItemBase>()); }
    }

    protected void UpdateItems(UserCardModel[] models, CardItemBase.DisplayType displayType, int index, int leaderCardId = 0)
    {
        SetChildren(index, models.Length, (i, item) =>
        {
            item.SetInformation(models[i], displayType, leaderCardId);
        });
    }
    protected void UpdateItems(MasterCardModel[] models, CardItemBase.DisplayType displayType, int index)
    {
        SetChildren(index, models.Length, (i, item) =>
        {
            item.SetInformation(models[i], displayType, true);
        });
    }
    protected void UpdateItems(UserGachaResultModel[] models, CardItemBase.DisplayType displayType, int index)
    {
        SetChildren(index, models.Length, (i, item) =>
        {
            item.SetInformation(models[i], displayType);
        });

    }
    protected void UpdateItems(EvolutionsCardModel[] models, CardItemBase.DisplayType displayType, int index)
    {
        SetChildren(index, models.Length, (i, item) =>
        {
            // index is the row index here, not a card index.
            item.SetInformation(models[i], index, displayType);
        });
    }

    protected void SetChildren(int itemGroupIndex, int displayItemLength, Action<int, CardItemBase> callback)
    {
        // Example: 4 slots, row 2 and 10 models put models 8 and 9 in slots 0 and 1 and leave
        // slots 2 and 3 hidden.
        int startIndex = _children.Length * itemGroupIndex;

        for (int i = 0; i < _children.Length; i++)
        {
            // Every slot is hidden first and shown again only after its data is set.
            _children[i].gameObject.SetActive(false);
            if (startIndex + i >= displayItemLength)
            {
                continue;
            }

            callback(startIndex + i, _children[i]);

            _children[i].gameObject.SetActive(true);
        }
    }
}
