/*
 * Lists the player's titles for one of two groups chosen by one tab, ordered by id or by
 * acquisition time as chosen by a second tab, and shows the current before and after titles as
 * text. Refresh writes the filtered, sorted array into UserDataRepository.displayingTitles and
 * resizes the scroll to match. The two labels follow editingTitleIds, which OnShowStart resets
 * from the stored common ids each time the dialog opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections;
using UniRx;
using DG.Tweening;

public class TitleDialog : DialogPresenter, IBackButton
{
	[SerializeField]
	private Button _submit;
	[SerializeField]
	private Button _cancel;
	[SerializeField]
	private InfiniteScrollEx _scroll;
	[SerializeField]
	private UI_TabGroup _titleTab;
	[SerializeField]
	private UI_TabGroup _sortTab;
	[SerializeField]
	private Text _before;
	[SerializeField]
	private Text _after;
	
	private int _titleIndexCache;
	private int _sortIndexCache;

	private void Start()
	{
		_submit.OnClickAsObservable().Subscribe(_ => OnSubmit()).AddTo(gameObject);
		_cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
		// Each handler supplies the changed tab's index and reuses the cached index of the other
		// tab.
		_titleTab.OnTabChanged += (arg1, arg2) => { Refresh(arg1, _sortIndexCache); };
		_sortTab.OnTabChanged += (arg1, arg2) => { Refresh(_titleIndexCache, arg1); };

		// ObserveEveryValueChanged checks the property every frame and emits when the tuple
		// reference differs from the last one seen, so assigning a new tuple updates both labels;
		// First throws if an id has no master title.
		this.ObserveEveryValueChanged(_ => SingletonMonoBehaviour<UserDataRepository>.Instance.editingTitleIds).Subscribe(x => {
			// Best fit is capped at the designed font size and turned on only for titles longer
			// than six characters, so short titles keep their normal size.
			_before.resizeTextMaxSize = _before.fontSize;
			_before.text = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterTitles.First(t => t.Id == x.Item1).Title;
    		_before.resizeTextForBestFit = _before.text.Length > 6;
			_after.resizeTextMaxSize = _after.fontSize;
			_after.text = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterTitles.First(t => t.Id == x.Item2).Title;
    		_after.resizeTextForBestFit = _after.text.Length > 6;
		}).AddTo(gameObject);
	}

	private void Refresh(int titleTabIndex, int sortTabIndex)
	{
		_titleIndexCache = titleTabIndex;
		_sortIndexCache = sortTabIndex;

		// Tab index 0 selects titles whose BeforeAfterFlg is 1, and index 1 selects flag 2.
		int beforeAfterFlag = _titleIndexCache + 1;
		IEnumerable<UserTitleModel> source = SingletonMonoBehaviour<UserDataRepository>.Instance.titles.Where(x => x.GetTitleMaster().BeforeAfterFlg == beforeAfterFlag);
		// Sort tab 0 orders by TitleId ascending; any other index orders by CreatedAt ascending.
		if(_sortIndexCache == 0)
		{
			SingletonMonoBehaviour<UserDataRepository>.Instance.displayingTitles = source.OrderBy(x => x.TitleId).ToArray();
		}
		else
		{
			SingletonMonoBehaviour<UserDataRepository>.Instance.displayingTitles = source.OrderBy(x => x.CreatedAt).ToArray();
		}

		// Two titles per row, rounded up: 5 titles give Ceiling(2.5) = 3 rows, and 0 titles give 0
		// rows.
		_scroll.RefreshItems(Mathf.CeilToInt((float)SingletonMonoBehaviour<UserDataRepository>.Instance.displayingTitles.Length / 2));
		_scroll.ResetNormalizedPosition();
	}


	private void OnSubmit()
	{
		_decisionType = DecisionType.Yes;
	}
	
	private void OnCancel()
	{
		_decisionType = DecisionType.No;
	}

	protected override void OnShowStart()
	{
		base.OnShowStart();
    	SingletonMonoBehaviour<UserDataRepository>.Instance.editingTitleIds = new UniRx.Tuple<int, int>(
			SingletonMonoBehaviour<UserDataRepository>.Instance.common.BeforeTitleId,
			SingletonMonoBehaviour<UserDataRepository>.Instance.common.AfterTitleId
		);
		// Reuses the last tab indices, which are both 0 on the first opening.
		Refresh(_titleIndexCache, _sortIndexCache);
	}

	void IBackButton.OnBack() { OnCancel(); }
}
