/*
 * Turns a ScrollRect into a pager whose pages sit at even steps of the normalized scroll position.
 * The pages are the content's children, or layoutGroupEx's elementCount when that is assigned.
 * Input handlers and the public page methods all go through MovePage, which picks the index, sets
 * a target position and marks the pager busy. Update then eases the ScrollRect toward that target
 * each frame until it is close enough. Drag deltas build a decaying speed that OnEndDrag uses to
 * tell a flick from a slow release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// ScrollRectのページ機能
/// </summary>
/// <remarks>
/// プレハブにしてHierarchy上に配置しブール値などをインスペクタから指定する方法と、<br />
/// スクリプトから動的に生成する2種類の方法が使えます。 <br />
/// 初めて触る方はプレハブから生成する方法から試したほうがわかりやすいかもしれません。
/// 
/// --- プレハブから生成する場合 ---
/// 
/// １）スクリプトをプレハブにしHierarchy上に配置
/// ２）インスペクタから設定を変更
/// 
/// --- スクリプトから動的に生成する場合 ---
/// 
/// １）スクリプトの各変数にプロパティを追加
/// ２）Startメソッド内にScrollRectPagingのコンポーネントとプロパティを持った
/// ScrollRect(３)のオブジェクトを生成し追加
/// ３）PrevPage/NextPageメソッドを実行しページを変更(1)
/// 
/// NOTE:(1)実行タイミングはメソッド名通りのタイミングで変更されます。
/// 1ページ目でPrevPageを実行しても前のページに戻れません。
/// 
/// NOTE:(2)onPageChanged変数にメソッド（OnPageUpdateなど）を追加すると
/// ページ変更時に処理を挟むことが出来ます。
/// 
/// NOTE:(3) ScrollRectPagingのcontentにはScrollRectに表示したいオブジェクトの親オブジェクトを、
/// viewportにはViewportオブジェクトを代入する必要があります。
/// </remarks>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectPaging : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private const float PageAdjustThreshold = 0.01f;
    private const float DragSpeedThreshold = 2.0f;

    public enum Mode
    {
        Edge,
        Repeat,
    }

    [System.Serializable]
    public class PageChangedEvent : UnityEvent<ScrollRectPaging> { }

    public ScrollRect scrollRect;

    /// <Summary>
    /// 開始時のページ番号
    /// </Summary>
    public int pageIndex;

    /// <Summary>
    /// 開始時にページ番号の位置に移動するかどうかの
    /// ブール値
    /// </Summary>
    public bool warpOnStart;

    public Mode mode;

    public GridLayoutGroupEx layoutGroupEx = null;

    /// <Summary>
    /// ScrollBarオブジェクトの参照を代入する変数
    /// サイズをページ数に合わせて調節する（１/ページ数）。
    /// </Summary>
    public Scrollbar pageScrollbar = null;

    [SerializeField]
    public PageChangedEvent onPageChanged = new PageChangedEvent();

    private float velocity;
    private float targetPos;
    private bool busy;
    private float dragSpeed;
    private bool isWarp;

    /// <Summary>
    /// ページ数を返す
    /// </Summary>
    public int pageCount
    {
        get
        {
            return (layoutGroupEx == null) ? scrollRect.content.childCount : layoutGroupEx.elementCount;
        }
    }

    /// <summary>
    /// This is the position along the paging axis, from 0 at the first page to 1 at the last. The
    /// vertical value is inverted because ScrollRect puts 1 at the top.
    /// </summary>
    private float normalizedPos
    {
        get
        {
            return (scrollRect != null) ? (scrollRect.horizontal ? scrollRect.horizontalNormalizedPosition : 1f - scrollRect.verticalNormalizedPosition) : 0f;
        }
        set
        {
            if (scrollRect != null)
            {
                if (scrollRect.horizontal)
                    scrollRect.horizontalNormalizedPosition = value;
                else
                    scrollRect.verticalNormalizedPosition = 1f - value;
            }
        }
    }

    public void Reset()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void Start()
    {
        // 開始時に指定したページの位置に強制的に移動させるための
        // フラグ処理
        if (warpOnStart)
            WarpPage(pageIndex);
    }

    void Update()
    {
        // ページのスワイプ時にscrollrectを慣性で移動させ停止後、
        // 指定した場所に調整して０～１の範囲に納まるようにする処理
        if (busy)
        {
            // During a warp the smooth time is 0, so the move ends almost at once; otherwise the
            // ScrollRect's elasticity sets how long the glide takes.
            var newPos = Mathf.SmoothDamp(normalizedPos, targetPos, ref velocity, isWarp ? 0f : scrollRect.elasticity);
            // The threshold shrinks with the page count so the final snap stays small compared
            // with a page; for example, 5 pages give 0.01/5 = 0.002.
            if (Mathf.Abs(targetPos - newPos) < PageAdjustThreshold / pageCount)
            {
                newPos = targetPos;
                busy = false;
                isWarp = false;
            }
            normalizedPos = newPos;
        }

        // ドラッグ速度を毎フレーム減衰させる
        dragSpeed *= 0.5f;

        // ScrollBarのサイズを設定するコード
        if (pageScrollbar != null)
        {
            pageScrollbar.size = 1f / pageCount;
        }
    }

    /// <summary>
    /// 指定したページ番号の位置に一瞬で移動する
    /// 移動を隠す時などに仕様
    /// </summary>
    /// <param name="_index">ページ番号</param>
    public void WarpPage(int _index)
    {
        isWarp = true;
        MovePage(_index);
    }

    /// <summary>
    /// 指定したページ番号の位置に移動する
    /// </summary>
    /// <param name="_index">ページ番号</param>
    public void MovePage(int _index)
    {
        var oldIndex = pageIndex;
        switch (mode)
        {
            case Mode.Edge:
                // Edge clamps to the ends, while Repeat wraps, so with 5 pages -1 becomes 4 and 5
                // becomes 0. The wrapped result stays non-negative only for indexes down to
                // -pageCount.
                pageIndex = Mathf.Clamp(_index, 0, pageCount - 1);
                break;

            case Mode.Repeat:
                pageIndex = (_index + pageCount) % pageCount;
                break;
        }

        // Page i sits at i/(pageCount-1), so with 5 pages, page 2 targets 0.5. A single page
        // targets 0 to avoid dividing by zero.
        targetPos = pageCount > 1 ? (float)pageIndex / (pageCount - 1) : 0f;
        velocity = 0f;
        busy = true;

        if (oldIndex != pageIndex)
            onPageChanged.Invoke(this);

        if (pageScrollbar != null)
        {
            pageScrollbar.value = pageCount > 1 ? (float)pageIndex / (pageCount - 1) : 0f;
        }
    }

    /// <Summary>
    /// 次ページが存在しているのかのブール値を返す
    /// </Summary>
    public bool isExistNextPage
    {
        get { return mode == Mode.Repeat || pageIndex < pageCount - 1; }
    }

    /// <Summary>
    /// 一つ後のページに遷移
    /// </Summary>
    public void NextPage()
    {
        if (isExistNextPage)
        {
            MovePage(pageIndex + 1);
        }
    }

    /// <Summary>
    /// 前ページが存在しているのかのブール値を返す
    /// </Summary>
    public bool isExistPrevPage
    {
        get { return mode == Mode.Repeat || pageIndex > 0; }
    }

    /// <Summary>
    /// 一つ前のページに遷移
    /// </Summary>
    public void PrevPage()
    {
        if (isExistPrevPage)
        {
            MovePage(pageIndex - 1);
        }
    }

    /// <Summary>
    /// ドラック開始時に実行
    /// </Summary>
    public void OnBeginDrag(PointerEventData _eventData)
    {
        // This stops the glide so the finger moves the ScrollRect directly, and it starts a fresh
        // speed total for this drag.
        busy = false;
        velocity = 0f;
        dragSpeed = 0f;
    }

    /// <Summary>
    /// ドラック中に実行
    /// </Summary>
    /// <param name="_eventData">Event data.</param>
    public void OnDrag(PointerEventData _eventData)
    {
        if (scrollRect != null)
        {
            // Dragging toward earlier pages adds positive speed, so the vertical delta is negated
            // to match the inverted normalized position.
            if (scrollRect.horizontal)
                dragSpeed += _eventData.delta.x;
            else
                dragSpeed -= _eventData.delta.y;
        }
    }

    /// <Summary>
    /// ドラック終了時に実行
    /// </Summary>
    /// <remarks>
    /// ドラック終了時にスワイプ速度が一定以上の場合、
    /// 次のページに遷移、一定以下の場合は元の位置に戻す処理
    /// </remarks>
    public void OnEndDrag(PointerEventData _eventData)
    {

        // This finds the nearest page to where the drag left the content; with 5 pages, a position
        // of 0.6 rounds 2.4 down to page 2.
        var newIndex = Mathf.RoundToInt(normalizedPos * (pageCount - 1));
        // 調整
        if (pageIndex != newIndex)
        {
            // If the drag ended nearer another page, the pager settles there. Only when it stays
            // on the same page does a recent flick beyond DragSpeedThreshold, after the per-frame
            // halving, move one page forward (negative speed) or back (positive speed).
            MovePage(newIndex);
        }
        else if (dragSpeed < -DragSpeedThreshold)
        {
            MovePage(pageIndex + 1);
        }
        else if (dragSpeed > DragSpeedThreshold)
        {
            MovePage(pageIndex - 1);
        }
        else
        {
            // A slow release on the same page glides back to the current page's position.
            MovePage(pageIndex);
        }
    }

    public void OnValueChanged(float _normalizedPos)
    {
        // ScrollBarの値を取りページを変更するコード
        var newIndex = Mathf.RoundToInt(_normalizedPos * (pageCount - 1));
        // This rounds the scrollbar value to the nearest page, the same way OnEndDrag does, then
        // moves there.
        MovePage(newIndex);
    }
}
