/*
 * Wraps a GridLayoutGroupEx grid with item-list controls: building the grid for a count, switching
 * raycast blocking and interactability through an optional CanvasGroup, and showing a placeholder
 * object when there are no items. CreateElements rebuilds the grid and scrolls it back to the
 * top-left.
 */
using UnityEngine;

public class ItemScrollView : MonoBehaviour
{
    // ===========================================; #Field

    public GridLayoutGroupEx layoutGroupItem;
    public CanvasGroup panel;

    public bool createOnStart = false;
    public int elementCount = 0;

    public GameObject noElementActive;

    // ===========================================; #Accessor

    public bool blocksRaycasts
    {
        // Without a panel the getters report true and the setters do nothing.
        get { return panel != null ? panel.blocksRaycasts : true; }
        set { if (panel != null) panel.blocksRaycasts = value; }
    }
    public bool interactable
    {
        get { return panel != null ? panel.interactable : true; }
        set { if (panel != null) panel.interactable = value; }
    }
    public bool displayContent
    {
        // Hiding the content also hides the placeholder; showing it reveals the placeholder only
        // when elementCount is 0.
        get { return layoutGroupItem != null ? layoutGroupItem.gameObject.activeSelf : false; }
        set
        {
            if (layoutGroupItem != null) layoutGroupItem.gameObject.SetActive(value);
            if (noElementActive != null) noElementActive.SetActive(value && elementCount == 0);
        }
    }

    // ===========================================; #Method

    void Start()
    {
        // With createOnStart the grid is built in Start from the inspector elementCount.
        if (createOnStart)
        {
            Initialize();
            CreateElements(elementCount);
        }
    }

    // ------------------------------------------;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
        layoutGroupItem.Initialize();
    }

    /// <summary>
    /// 生成
    /// </summary>
    /// <param name="_elementCount">生成数</param>
    public void CreateElements(int _elementCount)
    {
        elementCount = _elementCount;
        layoutGroupItem.CreateElements(elementCount);
        // Normalized (0,1) is the top-left of the ScrollRect, applied after the grid has been
        // rebuilt.
        layoutGroupItem.scrollRect.normalizedPosition = new Vector2(0, 1);

        if (noElementActive != null) noElementActive.SetActive(elementCount == 0);
    }

    // ------------------------------------------;

    /// <summary>
    /// 無視
    /// </summary>
    public virtual void Ignore()
    {
        blocksRaycasts = false;
    }

    /// <summary>
    /// 反応
    /// </summary>
    public virtual void Watch()
    {
        blocksRaycasts = true;
    }

    /// <summary>
    /// ページ更新
    /// </summary>
    public virtual void RefreshElements()
    {
        // Forces every pooled cell to raise onRefresh again at its current index, e.g. after the
        // shown data changed.
        layoutGroupItem.RefreshElements(true);
    }
}
