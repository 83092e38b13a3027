/*
 * Runs the gacha top page: OnPreShow loads gachas, currencies and items into the shared
 * UserDataRepository, and OnShowStart then builds the rotating banner and the list from that data.
 * The current DisplayType (Gacha or Deck) is kept in the repository, so it persists between
 * visits. It is set by incoming page data, by tab changes or by a list refresh, and it chooses
 * both the list contents and the help page. Each banner page change restarts a three-second timer
 * that advances to the next page, while indicator toggles follow the current page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Utf8Json;

public class GachaTopPage : PagePresenter, IRightNavigationParts, IHelpParts, IBgEffect, IDataReceiver
{
	public enum DisplayType {
		Gacha,
		Deck,
	}

	[SerializeField] UI_TabGroup _tabGroup;
	[SerializeField] InfiniteScrollEx _scroll;
	[SerializeField] private PagingView _pagingView;
	[SerializeField] private GameObject _pageToggle;
	[SerializeField] private GameObject _pageParent;
	private IDisposable timer;
	
	
    void Start()
    {
			// The tab index is cast straight to DisplayType, so tab 0 must be Gacha and tab 1
			// Deck, matching the index given to Change in OnShowStart.
			_tabGroup.OnTabChanged = (arg1, arg2) =>
			{
				DisplayScroll((DisplayType)Enum.ToObject(typeof(DisplayType), arg1));
			};
    }
    
    private void DisplayBanner()
    { 
        var imgPaths = new List<string>();
        // Only gachas with a non-empty banner path get a page, so there can be fewer pages than
        // gachas; for example 5 gachas with 2 paths give 2 pages and 2 indicators.
        imgPaths.AddRange(SingletonMonoBehaviour<UserDataRepository>.Instance.gachas.Where(x=>!string.IsNullOrEmpty(x.MainRotatingBannerImgPath)).Select(x => x.MainRotatingBannerImgPath));
        _pagingView.CreateElements(imgPaths.Count);
        // Old indicators are removed before new ones are created, so showing the page again does
        // not stack extra toggles.
        foreach (Transform child in _pageParent.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
				

				for (int i = 0; i < imgPaths.Count; i++) {
          GameObject obj = GameObject.Instantiate(_pageToggle);
          // OnValueChanged finds a page's toggle by this exact name, so both places must build the
          // same "PageElement" plus index string.
          obj.name = String.Format("PageElement" + i);
          obj.transform.SetParent(_pageParent.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.SetActive(true);
            // Only the first indicator starts switched on, marking page 0 as current.
            if (i == 0)
            {
                obj.GetComponent<Toggle>().isOn = true;
            }
        }
    }

    /// <summary>
    /// Cancels any pending auto-advance so that at most one timer is waiting, then switches on only
    /// the toggle whose name matches the new page index. A manual page change therefore also delays
    /// the next automatic one by a full three seconds.
    /// </summary>
    public void OnValueChanged(ScrollRectPaging page)
    {
			
        if (timer != null)
        {
            timer.Dispose();
        }
        
			
        foreach (Transform child in _pageParent.transform)
        {
            child.GetComponent<Toggle>().isOn = (child.name == String.Format("PageElement" + page.pageIndex)) ? true : false;
					   
        }
			  
        OnBannerTimer();
    }
    
    void OnBannerTimer()
    {

        // The timer fires once. AddTo ties the subscription to this component, so it is disposed
        // when the component is destroyed.
        timer = Observable.Timer(TimeSpan.FromSeconds(3f))
            .Subscribe(l =>
            {
                _pagingView.NextPage();

            }).AddTo(this);
    }
    
    public void OnClickNext()
    {
        _pagingView.NextPage();
    }
    
    public void OnClickPrev()
    {
        _pagingView.PrevPage();
    }
    
    /// <summary>
    /// The type is stored first so that help and later visits use it. The item count is the number
    /// of gachas whose Type matches, and the scroll position is then reset to the start.
    /// </summary>
    void DisplayScroll(DisplayType displayType)
		{
			SingletonMonoBehaviour<UserDataRepository>.Instance.gachaTopPageDisplayType = displayType;
      if (displayType == DisplayType.Gacha) {
          _scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.gachas.Where(x => x.Type == (int)UserGachaType.Daily).Count());
          _scroll.ResetNormalizedPosition();
      }
      else {
          _scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.gachas.Where(x => x.Type == 2).Count());
          _scroll.ResetNormalizedPosition();
      }
		}
    
    /// <summary>
    /// Blocks showing the page until the request finishes, then replaces the repository's three
    /// collections with the response.
    /// </summary>
    public override IEnumerator OnPreShow() {
			var api = ObservableClient.Get<GachaResponse>("gachas?embed=items,currencies", true);
			yield return api;
			SingletonMonoBehaviour<UserDataRepository>.Instance.gachas = api.Result.Gachas;
			SingletonMonoBehaviour<UserDataRepository>.Instance.currencies = api.Result.Currencies;
			SingletonMonoBehaviour<UserDataRepository>.Instance.items = api.Result.Items;
		}
    
    
    protected override void OnShowStart()
		{
      base.OnShowStart();
      this.DisplayBanner();
			DisplayScroll(SingletonMonoBehaviour<UserDataRepository>.Instance.gachaTopPageDisplayType);
			// Selects tab 0 for Gacha and tab 1 otherwise, keeping the tabs in step with the list
			// just shown.
			_tabGroup.Change((SingletonMonoBehaviour<UserDataRepository>.Instance.gachaTopPageDisplayType == DisplayType.Gacha) ? 0 : 1);
		}
    
		public override IEnumerator OnShowAwake() {
			yield return base.OnShowAwake();
			SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm("BGM_21", true);
		}

		/// <summary>
		/// 右ナビタイトル取得
		/// </summary>
		string IRightNavigationParts.GetTitle()
		{
			return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Gacha");
		}

		/// <summary>
		/// ヘルプボタン押下
		/// </summary>
		void IHelpParts.OnHelp()
		{
			// The help page depends on which list is currently shown.
			if (SingletonMonoBehaviour<UserDataRepository>.Instance.gachaTopPageDisplayType == DisplayType.Gacha)
			{
				Application.OpenURL("http://help.example/webview/help/gacha.html");
			}
			else
			{
				Application.OpenURL("http://help.example/webview/help/shop.html#sub02");
			}
		}

		/// <summary>
		/// 背景カラー取得
		/// </summary>
		BgEffectParts.ColorCategory IBgEffect.GetBgColor()
		{
			return BgEffectParts.ColorCategory.Blue;
		}
		
		void IDataReceiver.SetReceivableData(ReceivableDataBase data)
		{
			// Only stores the type; OnShowStart reads it later to pick the list and the tab.
			SingletonMonoBehaviour<UserDataRepository>.Instance.gachaTopPageDisplayType = (data as GachaTopPageData).displayType;
		}
}
