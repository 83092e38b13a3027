// Stand-in for the uGUI InfiniteScroll asset (InfiniteScroll, IInfiniteScrollSetup), which is not available here:
// on Start it clones the item template a fixed number of times under this content rect, lays the clones out one
// itemScale apart and reports each index; while the content moves it recycles items from one end to the other.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public interface IInfiniteScrollSetup
{
    void OnPostSetupItems();
    void OnUpdateItem(int itemCount, GameObject obj);
}

public class InfiniteScroll : UIBehaviour
{
    public enum Direction
    {
        Vertical,
        Horizontal,
    }

    [Serializable]
    public class OnItemPositionChange : UnityEvent<int, GameObject> { }

    [SerializeField]
    public RectTransform itemBase;

    [SerializeField]
    public int instantateItemCount = 9;

    public Direction direction;

    public OnItemPositionChange onUpdateItem = new OnItemPositionChange();

    [NonSerialized]
    public LinkedList<RectTransform> itemList = new LinkedList<RectTransform>();

    // How far (in scroll units, forward positive) the items were last shifted, and the data index of the first item.
    protected float diffPreFramePosition = 0;
    protected int currentItemNo = 0;

    public float itemScale
    {
        get
        {
            if (itemBase == null) return 0;
            return direction == Direction.Vertical ? itemBase.sizeDelta.y : itemBase.sizeDelta.x;
        }
    }

    RectTransform Content { get { return (RectTransform)transform; } }

    float ScrolledDistance
    {
        get { return direction == Direction.Vertical ? Content.anchoredPosition.y : -Content.anchoredPosition.x; }
    }

    Vector2 PositionOf(int index)
    {
        return direction == Direction.Vertical ? new Vector2(0, -itemScale * index) : new Vector2(itemScale * index, 0);
    }

    protected override void Start()
    {
        base.Start();

        var setups = GetComponents<IInfiniteScrollSetup>();

        var scrollRect = GetComponentInParent<ScrollRect>();
        if (scrollRect != null)
        {
            scrollRect.horizontal = direction == Direction.Horizontal;
            scrollRect.vertical = direction == Direction.Vertical;
            scrollRect.content = Content;
        }

        if (itemBase == null) return;
        itemBase.gameObject.SetActive(false);

        for (int i = 0; i < instantateItemCount; i++)
        {
            var item = Instantiate(itemBase, transform, false);
            item.name = i.ToString();
            item.anchoredPosition = PositionOf(i);
            itemList.AddLast(item);
            item.gameObject.SetActive(true);
            foreach (var setup in setups) setup.OnUpdateItem(i, item.gameObject);
        }

        foreach (var setup in setups) setup.OnPostSetupItems();
    }

    void Update()
    {
        var scale = itemScale;
        if (itemList.First == null || scale <= 0) return;

        // Scrolled forward: the first item is two items past the top, so it moves after the last one.
        while (ScrolledDistance - diffPreFramePosition > scale * 2)
        {
            diffPreFramePosition += scale;
            var item = itemList.First.Value;
            itemList.RemoveFirst();
            itemList.AddLast(item);
            var index = currentItemNo + itemList.Count;
            item.anchoredPosition = PositionOf(index);
            onUpdateItem.Invoke(index, item.gameObject);
            currentItemNo++;
        }

        // Scrolled back before the first item: the last item moves in front of it.
        while (ScrolledDistance - diffPreFramePosition < 0)
        {
            diffPreFramePosition -= scale;
            var item = itemList.Last.Value;
            itemList.RemoveLast();
            itemList.AddFirst(item);
            currentItemNo--;
            item.anchoredPosition = PositionOf(currentItemNo);
            onUpdateItem.Invoke(currentItemNo, item.gameObject);
        }
    }
}
