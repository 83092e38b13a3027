/*
 * Manages stacks of page and dialog presenters found by name in the active scene. Page changes run
 * as coroutines, and each lifecycle step goes through SafeCallEnumerator. That method shows a
 * loading indicator and turns an exception into an error dialog and a false result, so the change
 * stops there. Dialogs are shown and hidden at once. After every change SetBackEvent rebuilds
 * onBacked from the new top, and isUIChangingOrGuarding tells callers when the UI is busy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class UIManager : SingletonMonoBehaviour<UIManager>
{
	public System.Action onBacked { get; private set;}
	public bool isDialogBackEnable { get; private set;}
	[SerializeField] private Page _defaultPage = Page.Home;

	public System.Action<PagePresenter> pageChanged;

	public bool isUIChangingOrGuarding
	{
		get
		{
			// Busy until the first page is requested and during any change. Otherwise only the top
			// dialog is checked if one is open, else the top page, and it counts as busy unless
			// fully shown and unguarded.
			if (!_isInitialized || _isPageChanging || _isDialogChanging) return true;
			if(_displayDialogs.LastOrDefault()!=null) return _displayDialogs.LastOrDefault().displayState != DisplayState.Show || _displayDialogs.LastOrDefault().isGuarding;
			if(_displayPages.LastOrDefault()!=null) return _displayPages.LastOrDefault().displayState != DisplayState.Show || _displayPages.LastOrDefault().isGuarding;
			return false;
		}
	}
	private bool _isInitialized;
	private bool _isPageChanging;
	private bool _isDialogChanging;

	/// <summary>
	/// Shared by all steps: each SafeCallEnumerator callback writes it, and the caller checks it
	/// right after the yield.
	/// </summary>
	private bool _lastStepSucceeded;
	private List<PagePresenter> _displayPages = new List<PagePresenter>();
	private List<DialogPresenter> _displayDialogs = new List<DialogPresenter>();

    /// <summary>
    /// 前回のシーン
    /// </summary>
    private string prevScene = string.Empty;

    private void SafeCallPageChanged ()
	{
		if (pageChanged != null && _displayPages.LastOrDefault () != null) {
			pageChanged(_displayPages.LastOrDefault());
		}
	}

	private void SetBackEvent()
	{
		onBacked = null;
		isDialogBackEnable = false;

		if (_displayDialogs.LastOrDefault() is IBackButton)
		{
			// The lambda looks up the top dialog when invoked, not when it is built.
			onBacked = ()=>{(_displayDialogs.LastOrDefault() as IBackButton).OnBack();};
			isDialogBackEnable = true;
		}
		else if(_displayDialogs.Count == 0 && _displayPages.Count >= 2 && _displayPages.LastOrDefault() is IBackButton)
		{
			// Pages get a back action only with no dialog open and at least two pages stacked, so
			// the bottom page never has one; isDialogBackEnable stays false here.
			onBacked = () => { (_displayPages.LastOrDefault() as IBackButton).OnBack();};
		}
	}

	private void SetReceivableData(PresenterBase next, ReceivableDataBase data)
	{
		if (next is IDataReceiver)
		{
			(next as IDataReceiver).SetReceivableData(data);
		}
	}

    private IEnumerator SafeCallEnumerator(IEnumerator enumerator, Action<bool> callback)
    {
        System.Exception ex = null;
        // The loading indicator covers only the step itself and is disposed before any error
        // dialog appears.
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return enumerator.ToObservable().StartAsCoroutine(obj =>
            {
                ex = obj;
            });
        }
        if(ex != null)
        {
            int errorCode = 0;
            // The message text picks the code: a message containing "998" maps to
            // ERROR_CODE_APP_UPDATE, "999" maps to ERROR_CODE_MAINTENANCE, and anything else keeps
            // 0.
            if(ex.Message.Contains("998"))
            {
                errorCode = Const.ERROR_CODE_APP_UPDATE;
            }
            else if(ex.Message.Contains("999"))
            {
                errorCode = Const.ERROR_CODE_MAINTENANCE;
            }
            var dialog = ShowDialog(Dialog.Single, new SingleDialogData
            {
                text = ex.Message,
                errorCode = errorCode,
            }, false);
            yield return dialog.WaitForDecide();
            yield return new WaitWhile(() => { return dialog.decisionType == DecisionType.Yes; });
            HideDialog();

        // These cases reload the Title scene before the caller is told the step failed.
        if (ex is ObservableClient.ReturnTitleException || errorCode == Const.ERROR_CODE_APP_UPDATE || errorCode == Const.ERROR_CODE_MAINTENANCE)
            {
                SceneManager.LoadScene(Scene.Title.ToString());
            }
            callback(false);
        }
        else
        {
            callback(true);
        }
    }

    private IEnumerator Start()
	{
		// The first page is deferred one frame; _isInitialized turns true once its coroutine has
		// started, not when it finishes.
		yield return null;

		ShowPage(_defaultPage, false, null);

		_isInitialized = true;
	}

	private PagePresenter FindPageComponent(Page page)
	{
		// In the Home scene pages live under PageUICanvas, so Page.Home resolves to the child path
		// PageUI/HomePage; other scenes look under a top-level PageUI.
		if (SceneManager.GetActiveScene().name.Contains(Scene.Home.ToString()))
			return GameObject.Find("PageUICanvas").transform.Find(string.Format("PageUI/{0}Page", page.ToString())).GetComponent<PagePresenter>();
		else
			return GameObject.Find("PageUI").transform.Find(string.Format("{0}Page", page.ToString())).GetComponent<PagePresenter>();
	}

	private IEnumerator ShowPageTask(Page page, bool isAdditive, ReceivableDataBase data)
	{
		if (page == Page.UnSpecified) yield break;

		var newTopPage = FindPageComponent(page);
		var oldTopPage = _displayPages.LastOrDefault();

		// Asking for the page already on top does nothing.
		if (newTopPage == oldTopPage) yield break;

		_isPageChanging = true;
		// Both disposables run on every exit, including a failed step's yield break, which clears
		// the flag and releases the old page's guard.
		using (Disposable.Create(() => { _isPageChanging = false; }))
		using (oldTopPage != null ? oldTopPage.GetGuardDisposable() : Disposable.Empty)
		{
			SetReceivableData(newTopPage, data);
			yield return SafeCallEnumerator(newTopPage.OnPreShow(), (obj) => _lastStepSucceeded = obj);
			if(_lastStepSucceeded == false) yield break;

			// Newest first: only the current top gets OnHideAwake and an animated hide, and the
			// pages below it are hidden without animation.
			var hideList = _displayPages.AsEnumerable().Reverse().ToArray();
			for (int i = 0; i < hideList.Length; i++)
			{
				if (i == 0)
				{
					yield return SafeCallEnumerator(hideList[i].OnHideAwake(), (obj) => _lastStepSucceeded = obj);
					if(_lastStepSucceeded == false) yield break;
					hideList[i].Hide(true);
				}
				else
				{
					hideList[i].Hide(false);
				}
			}

			// A non-additive change leaves the new page as the only entry, so HidePage has no page
			// to return to.
			if (!isAdditive)
			{
				_displayPages.Clear();
			}

			yield return SafeCallEnumerator(newTopPage.OnShowAwake(), (obj) => _lastStepSucceeded = obj);
			if(_lastStepSucceeded == false) yield break;
			_displayPages.Add(newTopPage);

			newTopPage.Show(true);

			SafeCallPageChanged();

			SetBackEvent();
		}
	}

	private IEnumerator HidePageTask()
	{
		var oldTopPage = _displayPages.LastOrDefault();
		// Requires at least one page; the top is removed before any step runs.
		_displayPages.Remove(oldTopPage);
		var newTopPage = _displayPages.LastOrDefault();
		_isPageChanging = true;
		using (Disposable.Create(() => { _isPageChanging = false; }))
		using (oldTopPage.GetGuardDisposable())
		{
			// When the last page is popped, nothing is shown in its place.
			if (newTopPage != null)
			{
				yield return SafeCallEnumerator(newTopPage.OnPreShow(), (obj) => _lastStepSucceeded = obj);
				if(_lastStepSucceeded == false) yield break;
			}
			yield return SafeCallEnumerator(oldTopPage.OnHideAwake(), (obj) => _lastStepSucceeded = obj);
			if(_lastStepSucceeded == false) yield break;
			oldTopPage.Hide(true);
			if (newTopPage != null)
			{
				yield return SafeCallEnumerator(newTopPage.OnShowAwake(), (obj) => _lastStepSucceeded = obj);
				if(_lastStepSucceeded == false) yield break;
				newTopPage.Show(true);
			}
			SafeCallPageChanged();

			SetBackEvent();
		}
	}

	public void ShowPage(Page page, bool isAdditive = true, ReceivableDataBase data = null)
	{
		StartCoroutine(ShowPageTask(page, isAdditive, data));
	}

	public void HidePage()
	{
		StartCoroutine(HidePageTask());
	}

	private DialogPresenter FindDialogComponent(Dialog dialog)
	{
		if (SceneManager.GetActiveScene().name.Contains(Scene.Home.ToString()))
			return GameObject.Find("DialogUICanvas").transform.Find(string.Format("PageUI/{0}Dialog", dialog.ToString())).GetComponent<DialogPresenter>();
		else
			return GameObject.Find("DialogUI").transform.Find(dialog.ToString() + "Dialog").GetComponent<DialogPresenter>();
	}

	public DialogPresenter ShowDialog(Dialog dialog, ReceivableDataBase data = null, bool isOverRay = false, bool animation = true)
	{
		_isDialogChanging = true;
		using (Disposable.Create(() => { _isDialogChanging = false; }))
		{
			// Without isOverRay the current dialog is hidden, without animation, beneath the new
			// one; with it, that dialog stays visible.
			if (_displayDialogs.LastOrDefault() != null && !isOverRay)
			{
				_displayDialogs.LastOrDefault().Hide(false);
			}
			var nextDialog = FindDialogComponent(dialog);
			// Data is set before Show so that a receiver's OnShowStart can read it.
			SetReceivableData(nextDialog, data);
			_displayDialogs.Add(nextDialog);
			nextDialog.Show(animation);
			SetBackEvent();

			return nextDialog;
		}
	}

	public void HideDialog()
	{
		_isDialogChanging = true;
		using (Disposable.Create(() => { _isDialogChanging = false; }))
		{
			// Requires an open dialog, because Last throws on an empty list.
			var dialog = _displayDialogs.Last();
			dialog.Hide(true);
			_displayDialogs.Remove(dialog);
			// The dialog below is shown again only if its GameObject is inactive; one left visible
			// under an overlay is not touched.
			if (_displayDialogs.LastOrDefault() != null && !_displayDialogs.LastOrDefault().gameObject.activeInHierarchy)
			{
				_displayDialogs.LastOrDefault().Show(true);
			}
			SetBackEvent();
		}
	}
}
