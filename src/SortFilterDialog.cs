/*
 * Edits the list sort order and the per-category filter toggles on a working copy, and writes that
 * copy into the shared UserDataRepository only when a confirm button is pressed. OnShowStart loads
 * the stored sort and order values and a deep copy of the stored filter, then pushes them into the
 * tab groups and toggles. Tab and toggle callbacks wired in Awake and Start keep the working
 * fields up to date. Reset buttons instead write defaults straight into the repository, and the
 * static helpers let other screens set or test those defaults without opening the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using System.Collections.Generic;
using UniRx;
using DG.Tweening;
using MessagePack;

public class SortFilterDialog : DialogPresenter, IBackButton, IDataReceiver
{
	/// <summary>
	/// Starting state for every filter toggle, and the value shown for any category or index that
	/// has no entry in the filter dictionary.
	/// </summary>
	private const bool DEFAULT_TOGGLE_VALUE = false;

	public enum DisplayType
	{
		Sort = 0,
		Filter,
	}

	[SerializeField]
	private UI_TabGroup _ui;
	[SerializeField]
	private UI_TabGroup _category;
	[SerializeField]
	private UI_TabGroup _order;
	[SerializeField]
	private UI_ToggleOneButton[] _element;
	[SerializeField]
	private UI_ToggleOneButton[] _race;
	[SerializeField]
	private UI_ToggleOneButton[] _cost;
	[SerializeField]
	private UI_ToggleOneButton[] _rare;
	[SerializeField]
	private UI_ToggleOneButton[] _gacha;
	[SerializeField]
	private UI_ToggleOneButton[] _level;
	[SerializeField]
	private Button _changeSort;
	[SerializeField]
	private Button _changeFilter;
	[SerializeField]
	private Button _resetSort;
	[SerializeField]
	private Button _resetFilter;
	
	/// <summary>
	/// Maps each filter category to its row of toggles; a toggle's position in its array is the int
	/// key used in the filter dictionaries.
	/// </summary>
	private Dictionary<FilterCategory, UI_ToggleOneButton[]> _filterlist;
	
	private DisplayType _displayType = DisplayType.Sort;
	private SortCategory _displaySortCategory;
	private OrderCategory _displayOrderCategory;
	/// <summary>
	/// Working filter as category, then toggle index, then selected flag. An entry exists only once
	/// a toggle has been changed or the value was stored, so a missing entry means unselected.
	/// </summary>
	private Dictionary<FilterCategory, Dictionary<int, bool>> _displayFilter;
	
	// Monobehaviour本体

	private void Awake()
	{
		_filterlist = new Dictionary<FilterCategory, UI_ToggleOneButton[]>() {
			{ FilterCategory.Element, _element },
			{ FilterCategory.Race, _race },
			{ FilterCategory.Cost, _cost },
			{ FilterCategory.Rarity, _rare },
			{ FilterCategory.Level, _level },
		};

		
		foreach(KeyValuePair<FilterCategory, UI_ToggleOneButton[]> item in _filterlist)
		{
			FilterCategory filterCache = item.Key;
			for(int i = 0; i < item.Value.Length; i++)
			{
				// A for-loop variable is shared by all iterations in C#, so the index is copied
				// here; without the copy every callback would see the loop's end value.
				int iCache = i;
				bool defaultValue = DEFAULT_TOGGLE_VALUE;
				item.Value[i].defaultValue = defaultValue;
				item.Value[i].ChangeToggle(defaultValue, false);
				item.Value[i].OnToggleChanged = (flag) => 
				{
					// Missing category and index entries are created on demand, which requires
					// OnShowStart to have set _displayFilter before any toggle changes.
					if(!_displayFilter.ContainsKey(filterCache)) _displayFilter.Add(filterCache, new Dictionary<int, bool>());
					if(!_displayFilter[filterCache].ContainsKey(iCache)) _displayFilter[filterCache].Add(iCache, false);
					_displayFilter[filterCache][iCache] = flag;
				};
			}
		}
	}

	private void Start()
	{
		_ui.OnTabChanged += (index, sender) => OnUITabChanged(index);
		_changeSort.OnClickAsObservable().Subscribe(_ => Change(DisplayType.Sort)).AddTo(gameObject);
		_changeFilter.OnClickAsObservable().Subscribe(_ => Change(DisplayType.Filter)).AddTo(gameObject);
		_resetSort.OnClickAsObservable().Subscribe(_ => Reset(DisplayType.Sort)).AddTo(gameObject);
		_resetFilter.OnClickAsObservable().Subscribe(_ => Reset(DisplayType.Filter)).AddTo(gameObject);
		
		// Each tab group reports only its own index, so the handler pairs it with the other
		// group's current index to rebuild both working sort values.
		_category.OnTabChanged += (category, sender) => OnSortTabChanged(category, _order.index);
		_order.OnTabChanged += (order, sender) => OnSortTabChanged(_category.index, order);
	}

	////// タブ・モード更新系
	private void Change(DisplayType displayType)
	{
		switch(displayType)
		{
		case DisplayType.Sort:
			// Only the page whose confirm button was pressed is saved; the other page's edits are
			// dropped when the next OnShowStart reloads from the repository.
			SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory = _displaySortCategory;
			SingletonMonoBehaviour<UserDataRepository>.Instance.displayOrderCategory = _displayOrderCategory;
			break;
		case DisplayType.Filter:
			// Hands over the working dictionary object itself; the next OnShowStart replaces
			// _displayFilter with a fresh deep copy.
			SingletonMonoBehaviour<UserDataRepository>.Instance.displayFilter = _displayFilter;
			break;
		}
		
		_decisionType = DecisionType.Yes;
	}

	private void Reset(DisplayType displayType)
	{
		switch(displayType)
		{
		case DisplayType.Sort:
			// Resets write defaults to the repository directly, not to the working fields, so the
			// tabs and toggles on screen are not updated here.
			SetSortDefault();
			break;
		case DisplayType.Filter:
			SetFilterDefault();
			break;
		}
		_decisionType = DecisionType.Yes;
	}
	
	private void OnCancel()
	{
		_decisionType = DecisionType.No;
	}
	
	private void OnUITabChanged(int index)
	{
		// Enum.ToObject does no range check: tab 0 gives Sort, 1 gives Filter, and any other index
		// yields an unnamed DisplayType value.
		_displayType = (DisplayType)(Enum.ToObject(typeof(DisplayType), index));
	}

	private void OnSortTabChanged(int category, int order)
	{
		_displaySortCategory = (SortCategory)(Enum.ToObject(typeof(SortCategory), category));
		_displayOrderCategory = (OrderCategory)(Enum.ToObject(typeof(OrderCategory), order));
	}
	
	private void DisplaySort()
	{
		// The working values are pushed into the tabs and then read back from the tab indices, so
		// the fields end up matching what the tab groups actually hold.
		_category.Change((int)_displaySortCategory);
		_order.Change((int)_displayOrderCategory);
		OnSortTabChanged(_category.index, _order.index);
	}

	private void DisplayFilter()
	{
		foreach(KeyValuePair<FilterCategory, UI_ToggleOneButton[]> item in _filterlist)
		{
			for(int i = 0; i < item.Value.Length; i++)
			{
				bool flag = DEFAULT_TOGGLE_VALUE;
				// For example, a stored {Race: {2: true}} turns on only the third race toggle and
				// turns off all the others.
				if(_displayFilter.ContainsKey(item.Key) && _displayFilter[item.Key].ContainsKey(i))
				{
					flag = _displayFilter[item.Key][i];
				}
				item.Value[i].ChangeToggle(flag, false);
			}
		}
	}

	////// Dialog

	protected override void OnShowStart()
	{
		base.OnShowStart();
		_displaySortCategory = SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory;
		_displayOrderCategory = SingletonMonoBehaviour<UserDataRepository>.Instance.displayOrderCategory;
		// The deep copy keeps toggle edits off the repository's dictionary until Change saves
		// them, so cancelling discards them.
		_displayFilter = BinaryUtil.DeepCopy(SingletonMonoBehaviour<UserDataRepository>.Instance.displayFilter);
		// The state must be loaded before the tabs and toggles are refreshed below, because both
		// read the fields just set.
		_ui.Change((int)_displayType);
		DisplaySort();
		DisplayFilter();
	}

	void IBackButton.OnBack() { OnCancel(); }

	void IDataReceiver.SetReceivableData(ReceivableDataBase data)
	{
		// Expects a SortFilterDialogData; any other type makes the cast yield null and the next
		// line throw.
		SortFilterDialogData sortFilterDialogData = data as SortFilterDialogData;
		_displayType = sortFilterDialogData.displayType;
	    _ui.defaultIndex = (int)_displayType;
	}
	
	/// 外部呼出し系

	public static void SetSortDefault()
	{
		SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory = SortCategory.Element;
		SingletonMonoBehaviour<UserDataRepository>.Instance.displayOrderCategory = OrderCategory.Asc;
	}

	public static bool IsSortDefault()
	{
		return (SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory == SortCategory.Element
		        &&
		        SingletonMonoBehaviour<UserDataRepository>.Instance.displayOrderCategory == OrderCategory.Asc);
	}
	public static void SetFilterDefault()
	{
		// Clears the repository's dictionary in place, so every holder of that same object sees it
		// emptied.
		SingletonMonoBehaviour<UserDataRepository>.Instance.displayFilter.Clear();
	}

	public static bool IsFilterDefault()
	{
		// Counts as default when nothing is selected: an empty dictionary and one such as
		// {Element: {0: false, 3: false}} both return true.
		return SingletonMonoBehaviour<UserDataRepository>.Instance.displayFilter.All(x => x.Value.All(t => t.Value == false));
	}
}
