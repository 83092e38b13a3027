/*
 * Lists cards in an infinite scroll with five per row, in one of three modes kept in
 * UserDataRepository.cardListPageDisplayType. The modes are the card library, power-up material
 * cards fetched from the server, and gacha results handed in by the opener. SetReceivableData
 * stores the mode, and OnPreShow reloads owned cards for the library mode and resets sort and
 * filter. OnShowStart lays out the page, builds the owned-count cache and calls Refresh. Refresh
 * writes the sorted result to a UserDataRepository array whose length sets the row count, and the
 * sort and filter buttons reopen the dialog and call Refresh again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// 親から受信するデータ
public class CardListPageData : ReceivableDataBase {
	public CardListPage.DisplayType displayType;
    public UserGachaResultModel[] gachaResults;
}

public class CardListPage : PagePresenter, IRightNavigationParts, IHelpParts, IUpperSubTitleParts, IBackButton, IBgEffect, IDataReceiver {
	public enum DisplayType{
		CardList,
		CardPowerupList,
		GachaResult,
	}

    /// <summary>
    /// Scroll root y: the upper value is for gacha results, which hide the filter and sort buttons,
    /// and the lower one is for the other modes.
    /// </summary>
    const float UPPER_SCROLL_POSITION_Y = -50f;
    const float LOWER_SCROLL_POSITION_Y = -80f;

    /// <summary>
    /// Power-up mode, which also shows the label, uses the shorter height.
    /// </summary>
    const float CARD_LIST_SCROLL_HEIGHT = 700;
    const float CARD_POWERUPLIST_SCROLL_HEIGHT = 640;

    [SerializeField]
	private GameObject _webviewProto;
	[SerializeField]
	private InfiniteScrollEx _scroll;
    [SerializeField]
    private Transform _scrollRootTr;

    [SerializeField]
	private UnityEngine.GameObject label;

	[SerializeField]
	private UnityEngine.GameObject buttons;

	[SerializeField]
	private Button _filter;
	[SerializeField]
	private Button _sort;

	/// <summary>
	/// Owned count for every master card id, with 0 when the card is not owned. It is built in
	/// OnShowStart and passed to GetSortResult in both sorted lists.
	/// </summary>
	private Dictionary<int, int> _userCardNumCache = new Dictionary<int, int>();

	private void Start(){

        _filter.OnClickAsObservable().Subscribe( _ => {
            base.StartCoroutine( OnSortFilterTask( SortFilterDialog.DisplayType.Filter ) );
        } ).AddTo( gameObject );
        _sort.OnClickAsObservable().Subscribe( _ => {
            base.StartCoroutine( OnSortFilterTask( SortFilterDialog.DisplayType.Sort ) );
        } ).AddTo(gameObject);
	}

	private void DisplayUI(){
        var displayType = SingletonMonoBehaviour<UserDataRepository>.Instance.cardListPageDisplayType;

        _filter.gameObject.SetActive( !(displayType == CardListPage.DisplayType.GachaResult) );
        _sort.gameObject.SetActive( !(displayType == CardListPage.DisplayType.GachaResult) );

        float y = displayType == CardListPage.DisplayType.GachaResult ? UPPER_SCROLL_POSITION_Y : LOWER_SCROLL_POSITION_Y;
        _scrollRootTr.localPosition = new Vector3( _scrollRootTr.localPosition.x, y );


        // Power-up mode shows the label, moves the buttons from y 300 to 258 and reduces the
        // scroll height from 700 to 640.
        if ( displayType == CardListPage.DisplayType.CardPowerupList ) {
            label.SetActive( true );
            buttons.transform.localPosition = new Vector3( 0, 258 );

            _scrollRootTr.GetComponent<RectTransform>().sizeDelta = new Vector2( 590, CARD_POWERUPLIST_SCROLL_HEIGHT );

        } else {
            label.SetActive( false );
            buttons.transform.localPosition = new Vector3( 0, 300 );

            _scrollRootTr.GetComponent<RectTransform>().sizeDelta = new Vector2( 590, CARD_LIST_SCROLL_HEIGHT );
            
        }
	}

	//ソート、フィルタダイアログ開く
	private IEnumerator OnSortFilterTask( SortFilterDialog.DisplayType displayType ){
        // Waits until the dialog is decided, then hides it and applies the new sort and filter.
        yield return SingletonMonoBehaviour<UIManager>.Instance.ShowDialog( Dialog.SortFilter, new SortFilterDialogData { displayType = displayType } ).WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        // Sprite index 0 marks a default setting and 1 a changed one.
        _filter.GetComponent<UI_SpriteSwitch>().Change( SortFilterDialog.IsFilterDefault() ? 0 : 1 );
        _sort.GetComponent<UI_SpriteSwitch>().Change( SortFilterDialog.IsSortDefault() ? 0 : 1 );
        Refresh();
    }

	private void Refresh(){
		switch (SingletonMonoBehaviour<UserDataRepository>.Instance.cardListPageDisplayType) {
            case CardListPage.DisplayType.CardList:

			// Library mode lists master cards that have LibraryFlg 1 and pass the current filter.
			var cards = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.Where( x => x.LibraryFlg == 1 )

            //絞り込みの実行
            .Where( x => x.GetFilterResult( SingletonMonoBehaviour<UserDataRepository>.Instance.displayFilter ) );


				//並び替えの実行
				if(SingletonMonoBehaviour<UserDataRepository>.Instance.displayOrderCategory == OrderCategory.Asc){
                // Ties in the sort key fall back to ascending CardId in both directions, so equal
                // keys keep a fixed order.
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingCards =  cards.OrderBy(x => x.GetSortResult(SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory,_userCardNumCache[x.CardId])).ThenBy(x => x.CardId).ToArray() ;
			}else{
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingCards = cards.OrderByDescending(x => x.GetSortResult(SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory, _userCardNumCache[x.CardId])).ThenBy(x => x.CardId).ToArray();
			}

			// Rows of five: 12 cards give CeilToInt(2.4) = 3 rows, and no cards give 0 rows.
			_scroll.RefreshItems(Mathf.CeilToInt( SingletonMonoBehaviour<UserDataRepository>.Instance.displayingCards.Length / 5f));
			_scroll.ResetNormalizedPosition();

			break;

            case CardListPage.DisplayType.CardPowerupList:
                // The list comes from the server, so the scroll is refreshed inside the coroutine
                // once the data arrives.
                StartCoroutine( GetEvolutionsCard() );
			break;

            case CardListPage.DisplayType.GachaResult:
                _scroll.RefreshItems( Mathf.CeilToInt( SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaResults.Length / 5f ) );
                _scroll.ResetNormalizedPosition();
            break;
		}
	}

	private IEnumerator GetEvolutionsCard(){
        // Empties the scroll while the request is pending.
        _scroll.RefreshItems( 0 );

        var api = ObservableClient.Get<EvolutionsCardResponse>( "evolutions/" );

        // The guard and the loading indicator cover only the request. DialogHandler runs after
        // both are disposed.
        using( GetGuardDisposable() ) {
            using( SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable() ) {
                yield return api;
            }
        }
        yield return ObservableClient.DialogHandler( api );
        if( api.HasError )
            yield break;

        var eCardList = new List<EvolutionsCardModel>();
        // Splits each card into a used entry and an unused entry. Example: Num 5 with UsedNum 2
        // gives {Num 2, UsedNum 2} and {Num 3, UsedNum 0}, while Num 2 with UsedNum 2 gives only
        // the used entry. c.Num is reduced on the response object itself.
        foreach ( EvolutionsCardModel c in api.Result.EvolutionsCard ) {
            if ( c.UsedNum >= 1 ) {
                eCardList.Add( new EvolutionsCardModel {
                    CardId = c.CardId,
                    Num = c.UsedNum,
                    UsedNum = c.UsedNum,
                    isSelected = false,
                } );
                c.Num = c.Num - c.UsedNum;
            }
            if ( c.Num >= 1 ) {
                eCardList.Add( new EvolutionsCardModel {
                    CardId = c.CardId,
                    Num = c.Num,
                    UsedNum = 0,
                    isSelected = false,
                } );
            }
        }

        // Holds every split entry, before the level, library and filter checks below.
        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards = eCardList.ToArray();

        // Keeps only entries whose card level is below 4, whose first master card with the same
        // base card id has LibraryFlg 1, and which pass the current filter.
        var evolutionCards =  eCardList
            // レベル4以上は除外
            .Where( x => x.GetCardMaster().Level < 4 )
            .Where( x => SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.Where( cm => cm.BaseCardId == x.GetCardMaster().BaseCardId ).FirstOrDefault().LibraryFlg == 1 )
            //絞り込みの実行
            .Where( x => x.GetFilterResult( SingletonMonoBehaviour<UserDataRepository>.Instance.displayFilter ) );
            

        //並び替えの実行
        if ( SingletonMonoBehaviour<UserDataRepository>.Instance.displayOrderCategory == OrderCategory.Asc ) {
            // Sorted by the master card's sort key, with the same CardId tie-break as library
            // mode.
            SingletonMonoBehaviour<UserDataRepository>.Instance.displayingEvolutionCards = evolutionCards.OrderBy( x => x.GetCardMaster().GetSortResult( SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory, _userCardNumCache[x.CardId] ) ).ThenBy( x => x.CardId ).ToArray();
        } else {
            SingletonMonoBehaviour<UserDataRepository>.Instance.displayingEvolutionCards = evolutionCards.OrderByDescending( x => x.GetCardMaster().GetSortResult( SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory, _userCardNumCache[x.CardId] ) ).ThenBy( x => x.CardId ).ToArray();
        }

		_scroll.RefreshItems( Mathf.CeilToInt( SingletonMonoBehaviour<UserDataRepository>.Instance.displayingEvolutionCards.Length / 5f ) );
		_scroll.ResetNormalizedPosition();
	}

	// override
	public override IEnumerator OnPreShow() {
		// Only library mode reloads the owned cards. Other modes reuse the cards already in
		// UserDataRepository, which OnShowStart still reads.
		if (SingletonMonoBehaviour<UserDataRepository>.Instance.cardListPageDisplayType == CardListPage.DisplayType.CardList) {
            var api = ObservableClient.Get<CardResponse>( "cards", true );
            yield return api;
            SingletonMonoBehaviour<UserDataRepository>.Instance.cards = api.Result.Cards;
		}

        // Each showing starts from the default sort and filter, and the button sprites are set to
        // match.
        SortFilterDialog.SetFilterDefault();
        SortFilterDialog.SetSortDefault();

        _filter.GetComponent<UI_SpriteSwitch>().Change( SortFilterDialog.IsFilterDefault() ? 0 : 1 );
        _sort.GetComponent<UI_SpriteSwitch>().Change( SortFilterDialog.IsSortDefault() ? 0 : 1 );
	}

    #region override

    protected override void OnShowStart() {
        base.OnShowStart();

        DisplayUI();

        // ToDictionary needs exactly one entry per CardId, both in the owned cards and in the
        // master cards.
        var ownedNumByCardId = SingletonMonoBehaviour<UserDataRepository>.Instance.cards.ToDictionary(x => x.CardId, x => x.Num);
        _userCardNumCache = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.ToDictionary(x=>x.CardId,x => ownedNumByCardId.ContainsKey(x.CardId) ? ownedNumByCardId[x.CardId] : 0);
        
        Refresh();
    }

    string IRightNavigationParts.GetTitle() {
        return LangaugeManager.Instance.LocalizeText("Title_Card");
    }

    /// <summary>
    /// Opens the help section for the current mode. Any other value falls back to the card list
    /// section.
    /// </summary>
    void IHelpParts.OnHelp() {
		switch (SingletonMonoBehaviour<UserDataRepository>.Instance.cardListPageDisplayType)
		{
		case CardListPage.DisplayType.CardList:
			Application.OpenURL("http://help.example/webview/help/card.html#sub02");
			break;
		case CardListPage.DisplayType.CardPowerupList:
			Application.OpenURL("http://help.example/webview/help/card.html#sub03");
			break;
		case CardListPage.DisplayType.GachaResult:
			Application.OpenURL("http://help.example/webview/help/shop.html#sub03");
			break;
		default:
			Application.OpenURL("http://help.example/webview/help/card.html#sub02");
			break;
		}
    }

    string IUpperSubTitleParts.GetSubTitle() {
        var d = SingletonMonoBehaviour<UserDataRepository>.Instance.cardListPageDisplayType;
        switch( d ) {
            case DisplayType.CardList: return LangaugeManager.Instance.LocalizeText( "SubTitle_CardList" );
            case DisplayType.CardPowerupList: return LangaugeManager.Instance.LocalizeText( "SubTitle_Powerup" );
            case DisplayType.GachaResult: return LangaugeManager.Instance.LocalizeText( "SubTitle_GachaResult" );
        }
        // Modes without a case get an empty subtitle.
        return string.Empty;
    }


    void IBackButton.OnBack() {
        UIManager.Instance.HidePage();
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Blue;
    }

    void IDataReceiver.SetReceivableData( ReceivableDataBase data ) {
        // The mode and gacha results are stored in UserDataRepository rather than in fields, so
        // DisplayUI, Refresh and the other members read them from there.
        SingletonMonoBehaviour<UserDataRepository>.Instance.cardListPageDisplayType = ( data as CardListPageData ).displayType;
        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaResults = ( data as CardListPageData ).gachaResults;
    }

    #endregion
}
