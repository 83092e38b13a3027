/*
 * Recycles a fixed pool of cloned cells inside a scrolling GridLayoutGroup, so only enough cells
 * for the viewport plus two extra lines exist, however many data items there are. Initialize
 * clones the pool once; CreateElements sizes the content for elementCount items and assigns data
 * indices. Scroll events move cells that left the view to the other end, grow or shrink the
 * leading padding so positions stay right, and mark the cells dirty with a new index. firstIndex
 * is the data index of the first cell and firstElement is its slot in the ring-shaped elements
 * array; dirty cells are refreshed through their onRefresh event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class GridLayoutGroupEx : MonoBehaviour
{
    // ===========================================; #Field

    public GridLayoutGroup layoutGroup;
    public ScrollRect scrollRect;
    public LayoutElementEx container;

    public int elementCount = 0;

    public bool createOnStart = false;

    public LayoutElementEx[] elements = null;

    /// <summary>
    /// Copy of the inspector padding taken in Initialize; the live padding is rebuilt from it
    /// whenever the grid is cleared, recreated or cells are recycled.
    /// </summary>
    RectOffset paddingOrig;

    /// <summary>
    /// World corners of the viewport, reused on each scroll event to test which cells have left it;
    /// index 0 is bottom-left and 2 is top-right.
    /// </summary>
    Vector3[] rectCorners = new Vector3[4];
	Vector3[] elemCorners = new Vector3[4];

	/// <summary>
	/// Last scroll position handled; only the sign of the difference to the new position picks the
	/// recycle direction.
	/// </summary>
	Vector2 normalizedPosition;

	/// <summary>
	/// Data index shown by the first cell in sibling order, and the array slot holding that cell;
	/// the array is walked as a ring starting at firstElement.
	/// </summary>
	int firstIndex = 0;
	int firstElement = 0;

	bool initialized = false;

	public int columns { get; private set; }
	public int rows { get; private set; }
	/// <summary>
	/// E.g. 12 pooled cells with firstElement 5 give lastElement (5+11)%12 = 4, the slot just
	/// before the first.
	/// </summary>
	int lastIndex { get { return firstIndex + elements.Length - 1; } }
	int lastElement { get { return (firstElement + elements.Length - 1) % elements.Length; } }
	float rectWidth { get { return ((RectTransform)scrollRect.transform).rect.width; } }
	float rectHeight { get { return ((RectTransform)scrollRect.transform).rect.height; } }
	Vector2 cellSize { get { return layoutGroup.cellSize; } }
	Vector2 spacing { get { return layoutGroup.spacing; } }
	RectOffset padding { get { return layoutGroup.padding; } }

	// ===========================================; #Method

	void Reset()
	{
		layoutGroup = GetComponent<GridLayoutGroup>();
	}

	void Awake()
	{
		scrollRect.onValueChanged.AddListener(OnValueChanged);
	}

	void Start()
	{
		if (createOnStart)
		{
			Initialize();
			CreateElements(elementCount);
		}
	}



	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// Repeated calls do nothing, so the padding snapshot and the pool are made only once.
		if (initialized) return;

		paddingOrig = new RectOffset(padding.left, padding.right, padding.top, padding.bottom);

		firstIndex = 0;
		firstElement = 0;

		normalizedPosition = new Vector2(0, 1);
		columns = rows = 0;
		((RectTransform)transform).sizeDelta = Vector2.zero;

		((RectTransform)scrollRect.transform).GetWorldCorners(rectCorners);

		InstantiateElements();

		// Every pooled cell starts hidden with InactiveIndex until CreateElements assigns data
		// indices.
		for (int i = 0; i < elements.Length; i++) elements[i].SetDirty(LayoutElementEx.InactiveIndex);
		RefreshDirtyElements();

		initialized = true;
	}

	/// <summary>
	/// 子を全削除
	/// </summary>
	public void ClearElements()
	{
		// With elementCount 0, SetRowColumn still yields one line; e.g. FixedColumnCount 3 gives
		// rows (0-1)/3+1 = 1, since integer division truncates toward zero.
		elementCount = 0;
		SetRowColumn();

		// padding
		padding.left = paddingOrig.left;
		padding.right = paddingOrig.right;
		padding.top = paddingOrig.top;
		padding.bottom = paddingOrig.bottom;

		firstIndex = 0;
		firstElement = 0;

		SetContentSizeDelta();

		for (int i = 0; i < elements.Length; i++) elements[i].SetDirty(LayoutElementEx.InactiveIndex);
		RefreshDirtyElements();

		layoutGroup.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// 生成
	/// </summary>
	/// <param name="_elementCount">生成数</param>
	public void CreateElements(int _elementCount)
	{
		// Clearing first restores padding, content size and indices before the new count applies.
		if (!initialized) Initialize();

		ClearElements();

		elementCount = _elementCount;
		bool changed = SetRowColumn();

		// padding
		padding.left = paddingOrig.left;
		padding.right = paddingOrig.right;
		padding.top = paddingOrig.top;
		padding.bottom = paddingOrig.bottom;

		firstIndex = 0;
		firstElement = 0;

		SetContentSizeDelta();

		// Sibling order is reset to array order, so slot 0 leads the layout and matches
		// firstElement 0.
		for (int i = 0; i < elements.Length; i++) elements[i].transform.SetSiblingIndex(i);

		layoutGroup.SetLayoutVertical();
		layoutGroup.SetLayoutHorizontal();

		// Cells past the item count get InactiveIndex and hide their panel; e.g. 5 items in a
		// 12-cell pool leave slots 5 to 11 hidden.
		for (int i = 0; i < elements.Length; i++) elements[i].SetDirty((i < elementCount) ? i : LayoutElementEx.InactiveIndex);

		layoutGroup.SetLayoutVertical();
		layoutGroup.SetLayoutHorizontal();

		RefreshDirtyElements();

		var prevPosition = normalizedPosition;
		normalizedPosition = new Vector2(0, 1);

		// When rows and columns are unchanged, the previous position is replayed from the reset
		// (0,1) start, so cells are recycled to match where the ScrollRect still sits.
		if (!changed) OnValueChanged(prevPosition);
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void RefreshElements(bool _force = false)
	{
		// With _force every cell is re-marked dirty at its current index, so Refresh raises
		// onRefresh even if nothing moved; inactive cells are only cleared.
		for (int i = 0; i < elements.Length; i++)
		{
			if (_force) elements[i].SetDirty(elements[i].index);
			elements[i].Refresh();
		}
	}




	/// <summary>
	/// 行と列の算出
	/// </summary>
	/// <returns></returns>
	bool SetRowColumn()
	{
		// Returns whether the grid shape changed; e.g. FixedColumnCount 4 with 10 items gives rows
		// (10-1)/4+1 = 3. Other constraints only log an error and keep the previous values,
		// returning false.
		int prevRows = rows;
		int prevColumns = columns;

		switch (layoutGroup.constraint)
		{
			case GridLayoutGroup.Constraint.FixedRowCount: rows = layoutGroup.constraintCount; columns = (elementCount - 1) / rows + 1; break;
			case GridLayoutGroup.Constraint.FixedColumnCount: columns = layoutGroup.constraintCount; rows = (elementCount - 1) / columns + 1; break;
			default: Debug.LogError("invalid constraint : " + layoutGroup.constraint); break;
		}

		return (rows != prevRows || columns != prevColumns);
	}

	/// <summary>
	/// サイズ調整
	/// </summary>
	void SetContentSizeDelta()
	{
		// Only the scrolling axis is resized: lines of cell plus spacing, less one trailing
		// spacing, plus padding; e.g. 3 rows of 100 with spacing 10 and padding 5+5 give 10+330-10
		// = 330.
		Vector2 size = ((RectTransform)transform).sizeDelta;

		switch (layoutGroup.constraint)
		{
			case GridLayoutGroup.Constraint.FixedRowCount: size.x = padding.left + padding.right + (cellSize.x + spacing.x) * columns - spacing.x; break;
			case GridLayoutGroup.Constraint.FixedColumnCount: size.y = padding.top + padding.bottom + (cellSize.y + spacing.y) * rows - spacing.y; break;
		}

		((RectTransform)transform).sizeDelta = size;
	}

	/// <summary>
	/// 要素を生成
	/// </summary>
	void InstantiateElements()
	{
		DestroyElements();

		int count = 0;
		switch (layoutGroup.constraint)
		{
			// The pool is the lines that fit the viewport plus two, times the fixed count; e.g.
			// height 500, cell 100 and spacing 10 give (4+2)*3 = 18 cells for 3 columns. Other
			// constraints leave the pool empty.
			case GridLayoutGroup.Constraint.FixedRowCount: count = ((int)(rectWidth / (cellSize.x + spacing.x)) + 2) * layoutGroup.constraintCount; break;
			case GridLayoutGroup.Constraint.FixedColumnCount: count = ((int)(rectHeight / (cellSize.y + spacing.y)) + 2) * layoutGroup.constraintCount; break;
		}

		elements = new LayoutElementEx[count];
		for (int i = 0; i < elements.Length; i++)
		{
			GameObject obj = Instantiate(container.gameObject);
			// Clone names get their slot index in place of the clone suffix, e.g. "[3]".
			obj.name = obj.name.Replace("(Clone)", "[" + i + "]");

			obj.SetActive(true);

			obj.transform.SetParent(transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;

			elements[i] = obj.GetComponent<LayoutElementEx>();
		}
	}

	/// <summary>
	/// 要素を削除
	/// </summary>
	void DestroyElements()
	{
		if (elements != null)
		{
			for (int i = 0; i < elements.Length; i++)
				if (elements[i] != null)
					Destroy(elements[i].gameObject);

			elements = null;
		}
	}

	/// <summary>
	/// 要素ダーティなら要求処理
	/// </summary>
	void RefreshDirtyElements()
	{
		for (int i = 0; i < elements.Length; i++) if (elements[i].dirty) elements[i].Refresh();
	}




	/// <summary>
	/// Ignored until initialized. Only one direction is handled per call, x before y; each pass
	/// walks the ring and moves every cell that is fully past the viewport edge, repeating until a
	/// pass moves none, so a large jump recycles several lines at once.
	/// </summary>
	public void OnValueChanged(Vector2 _normalized)
	{
		if (!initialized) return;

		((RectTransform)scrollRect.transform).GetWorldCorners(rectCorners);

		Vector2 diff = (_normalized - normalizedPosition);
		bool altered = true;

		if (diff.x > 0)
		{
			while (altered)
			{
				altered = false;
				int start = firstElement;
				for (int i = 0; i < elements.Length; i++)
				{
					var elem = elements[(start + i + elements.Length) % elements.Length];
					((RectTransform)elem.transform).GetWorldCorners(elemCorners);

					// Scrolling right: a cell whose right edge is at or left of the viewport's
					// left edge goes to the end, unless the last cell already shows the final grid
					// slot.
					if (lastIndex < rows * columns - 1 && rectCorners[0].x >= elemCorners[2].x)
					{
						SwapToLast(elem); altered = true;
					}
				}

				// Layout is re-applied after each pass so the moved cells' corners are current for
				// the next check.
				layoutGroup.SetLayoutVertical();
			}
		}
		else if (diff.x < 0)
		{
			while (altered)
			{
				altered = false;
				int start = lastElement;
				for (int i = 0; i < elements.Length; i++)
				{
					var elem = elements[(start - i + elements.Length) % elements.Length];
					((RectTransform)elem.transform).GetWorldCorners(elemCorners);

					// Scrolling left: a cell entirely right of the viewport returns to the front
					// while firstIndex is above 0.
					if (firstIndex > 0 && rectCorners[2].x <= elemCorners[0].x)
					{
						SwapToFirst(elem); altered = true;
					}
				}

				layoutGroup.SetLayoutVertical();
			}
		}
		else if (diff.y < 0)
		{
			while (altered)
			{
				altered = false;
				int start = firstElement;
				for (int i = 0; i < elements.Length; i++)
				{
					var elem = elements[(start + i + elements.Length) % elements.Length];
					((RectTransform)elem.transform).GetWorldCorners(elemCorners);

					// Scrolling down (normalized y falling): a cell whose bottom is at or above
					// the viewport top goes to the end.
					if (lastIndex < rows * columns - 1 && rectCorners[2].y <= elemCorners[0].y)
					{
						SwapToLast(elem); altered = true;
					}
				}

				layoutGroup.SetLayoutVertical();
			}
		}
		else if (diff.y > 0)
		{
			while (altered)
			{
				altered = false;
				int start = lastElement;
				for (int i = 0; i < elements.Length; i++)
				{
					var elem = elements[(start - i + elements.Length) % elements.Length];
					((RectTransform)elem.transform).GetWorldCorners(elemCorners);

					// Scrolling up: a cell entirely below the viewport bottom returns to the front
					// while firstIndex is above 0.
					if (firstIndex > 0 && rectCorners[0].y >= elemCorners[2].y)
					{
						SwapToFirst(elem); altered = true;
					}
				}

				layoutGroup.SetLayoutVertical();
			}
		}

		RefreshDirtyElements();

		normalizedPosition = _normalized;
	}

	/// <summary>
	/// 末尾にスワップ
	/// </summary>
	void SwapToLast(LayoutElementEx _elem)
	{
		// firstIndex and the ring start advance before SetPadding enlarges the leading padding, so
		// the remaining cells keep their place on screen while this one moves to the end; it takes
		// the new lastIndex, or InactiveIndex when that reaches elementCount.
		firstIndex++;
		firstElement = (firstElement + 1 + elements.Length) % elements.Length;

		SetPadding();

		_elem.transform.SetAsLastSibling();
		_elem.SetDirty((lastIndex < elementCount) ? lastIndex : LayoutElementEx.InactiveIndex);
	}

	/// <summary>
	/// 先頭にスワップ
	/// </summary>
	void SwapToFirst(LayoutElementEx _elem)
	{
		// Mirrors SwapToLast: the cell takes the decremented firstIndex, which callers keep at 0
		// or above by checking firstIndex > 0.
		firstIndex--;
		firstElement = (firstElement - 1 + elements.Length) % elements.Length;

		SetPadding();

		_elem.transform.SetAsFirstSibling();
		_elem.SetDirty(firstIndex);
	}

	/// <summary>
	/// 余白を設定
	/// </summary>
	void SetPadding()
	{
		switch (layoutGroup.constraint)
		{
			// Integer division grows the padding only after a whole line has left; e.g. 3 columns,
			// firstIndex 7, cell 100 and spacing 10 give top = original + 2*110 = original + 220.
			case GridLayoutGroup.Constraint.FixedColumnCount: padding.top = paddingOrig.top + (int)(firstIndex / columns * (cellSize.y + spacing.y)); break;
			case GridLayoutGroup.Constraint.FixedRowCount: padding.left = paddingOrig.left + (int)(firstIndex / rows * (cellSize.x + spacing.x)); break;
		}
	}
}
