/*
 * Page-based counterpart to ItemScrollView: a GridLayoutGroupEx builds one cell per page, and a
 * ScrollRectPaging moves between them. Page commands go straight to scrollRectPaging, and
 * pageIndex reads its current page. An optional CanvasGroup controls raycasts and interactability,
 * and an empty-state object shows when there are no pages.
 */
using UnityEngine;

public class PagingView : MonoBehaviour
{
    // ===========================================; #Field
    
    public GridLayoutGroupEx layoutGroupPage;
    public ScrollRectPaging scrollRectPaging;
    public CanvasGroup panel;

    public bool createOnStart = false;
    public int pageCount = 0;

    public GameObject noPageActive;

    // ===========================================; #Accessor
    public int pageIndex { get { return scrollRectPaging.pageIndex; } }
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
        get { return layoutGroupPage != null ? layoutGroupPage.gameObject.activeSelf : false; }
        set
        {
            if (layoutGroupPage != null) layoutGroupPage.gameObject.SetActive(value);
            // The empty-page object shows only when the content is shown and pageCount is 0.
            if (noPageActive != null) noPageActive.SetActive(value && pageCount == 0);
        }
    }

    // ===========================================; #Method

    void Start()
    {
        if (createOnStart)
        {
            Initialize();
            CreateElements(pageCount);
        }
    }

    // ------------------------------------------;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
        layoutGroupPage.Initialize();
    }

    /// <summary>
    /// 生成
    /// </summary>
    /// <param name="_pageCount">生成数</param>
    public void CreateElements(int _pageCount)
    {
        pageCount = _pageCount;
        layoutGroupPage.CreateElements(pageCount);
        // The stored page is cleared to -1 before warping to page 0, so the previous page index
        // does not carry over the rebuild.
        scrollRectPaging.pageIndex = -1;
        scrollRectPaging.WarpPage(0);

        if (noPageActive != null) noPageActive.SetActive(pageCount == 0);
    }

    // ------------------------------------------;

    /// <summary>
    /// 無視
    /// </summary>
    public void Ignore()
    {
        blocksRaycasts = false;
    }

    /// <summary>
    /// 反応
    /// </summary>
    public void Watch()
    {
        blocksRaycasts = true;
    }

    /// <summary>
    /// 要素更新
    /// </summary>
    public virtual void RefreshElements()
    {
        // Forces every pooled cell to raise onRefresh again at its current index.
        layoutGroupPage.RefreshElements(true);
    }

    public virtual void ClearElements()
    {
        // Hides every cell, resets the content size and restores padding; pageCount and the
        // current page are left as they are.
        layoutGroupPage.ClearElements();
    }
    /// <summary>
    /// ページ設定
    /// </summary>
    /// <param name="_pageIndex"></param>
    public void WarpPage(int _pageIndex)
    {
        scrollRectPaging.WarpPage(_pageIndex);
    }

    /// <summary>
    /// ページ設定
    /// </summary>
    /// <param name="_pageIndex"></param>
    public void MovePage(int _pageIndex)
    {
        scrollRectPaging.MovePage(_pageIndex);
    }

    /// <summary>
    /// 次ページ
    /// </summary>
    public void NextPage()
    {
        scrollRectPaging.NextPage();
    }

    /// <summary>
    /// 前ページ
    /// </summary>
    public void PrevPage()
    {
        scrollRectPaging.PrevPage();
    }
}
