/*
 * Shows a pageable detail view of cards, one page per card. The list of cards depends on which
 * screen opened the dialog, given by displayType in the CardDetailDialogData handed to
 * SetReceivableData, and most of them are read from UserDataRepository. OnShowStart builds
 * detailModels, creates that many pages and jumps to the page of the card that was tapped. The
 * left and right arrows are re-evaluated after every page change. Leader changes are forwarded to
 * OnChangeLeaderCardId together with a guard and a refresh callback.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CardDetailDialog : DialogPresenter, IBackButton, IDataReceiver
{
    [SerializeField] private PagingView _pagingView = null;
    [SerializeField] private GameObject _left = null;
    [SerializeField] private GameObject _right = null;

    /// <summary>
    /// Must be set through SetReceivableData before the dialog shows, since OnShowStart reads
    /// displayType, openDisplayType and cardMaster from it.
    /// </summary>
    [HideInInspector] public CardDetailDialogData _dataCache = null;
    [HideInInspector] public MasterCardModel[] detailModels = null;

    /// <summary>
    /// Receives the chosen card, the dialog's guard disposable and Refresh, so the handler can
    /// redraw the pages once the leader has changed.
    /// </summary>
    public System.Action<MasterCardModel, System.IDisposable, System.Action> OnChangeLeaderCardId;

    /// <summary>
    /// Only the DeckDetail and DeckEdit views forward a leader change; every other display type
    /// ignores the call.
    /// </summary>
    public void OnLeader(MasterCardModel _modelCache)
    {
        switch (_dataCache.displayType)
        {
            case CardItemBase.DisplayType.DeckDetail:
            case CardItemBase.DisplayType.DeckEdit:
                OnChangeLeaderCardId?.Invoke(_modelCache, GetGuardDisposable(), Refresh);
                break;
        }
    }

    public void OnVoice(MasterCardModel _modelCache)
    {
        // Cards with a null or empty Voice play nothing; otherwise the cue name is the voice plus
        // a suffix, e.g. "abc" becomes "abc_AnimaSet".
        if (!string.IsNullOrEmpty(_modelCache.Voice))
        {
            // CRIプレイヤーから音の再生。
            SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayLegend(string.Format("{0}_AnimaSet", _modelCache.Voice));
        }
    }

    private void Refresh()
    {
        _pagingView.RefreshElements();
    }

    public override IEnumerator OnPreShow()
    {
        // Pages from the previous showing are removed before the base pre-show, so the new page
        // set starts from nothing.
        _pagingView.ClearElements();
        return base.OnPreShow();
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        // Display types not listed in the switch keep this empty array and so create no pages.
        detailModels = new MasterCardModel[0];
        int starPageIndex = 0;

        switch (_dataCache.displayType)
        {
            case CardItemBase.DisplayType.CardList:
                detailModels = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingCards;
                break;
            case CardItemBase.DisplayType.DeckDetail:
                detailModels = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingDeck.GetUserCardModels().Select(model => model.GetCardMaster()).ToArray();
                break;
            case CardItemBase.DisplayType.GachaContent:
                // First requires every card id of the gacha content to exist in MasterCards and
                // throws otherwise.
                detailModels = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Cards.Select(x => SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.First(t => t.CardId == x)).Select(model => model).ToArray();
                break;
            case CardItemBase.DisplayType.GachaContentPickup:
                detailModels = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGacha.PickupCards.Select(x => SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.First(t => t.CardId == x)).Select(model => model).ToArray();
                break;
            case CardItemBase.DisplayType.GachaResult:
                detailModels = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaResults.Select(x => SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.First(t => t.CardId == x.CardId)).Select(model => model).ToArray();
                break;
            case CardItemBase.DisplayType.CardPowerup:
                detailModels = new MasterCardModel[] { SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPowerupCard.GetCardMaster() };
                break;
            case CardItemBase.DisplayType.CardPowerupResult:
                // カード強化は、ビューポートしかないので固定。
                detailModels = new MasterCardModel[] { SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPowerupCard.GetCardMaster() };
                break;
            case CardItemBase.DisplayType.CardPowerupDroppableList:
                detailModels = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards.Select(model => model.GetCardMaster()).ToArray();
                break;
            case CardItemBase.DisplayType.DeckEdit:
                // In deck edit, cards opened from the DeckEditOut side page through the deck being
                // edited; all others page through editingCards.
                if (_dataCache.openDisplayType == CardItemDraggable.OpenDisplayType.DeckEditOut)
                {
                    detailModels = SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels().Select(model => model.GetCardMaster()).ToArray();
                }
                else
                {
                    detailModels = SingletonMonoBehaviour<UserDataRepository>.Instance.editingCards.Select(model => model.GetCardMaster()).ToArray();
                }
                break;
        }

        // Takes the first position whose CardId matches the tapped card, or 0 when none does; for
        // ids [5, 8, 8] and cardMaster id 8 the start page is 1.
        starPageIndex = detailModels.Select((p, i) => new { model = p, index = i }).Where(d => d.model.CardId == _dataCache.cardMaster.CardId).Select(d => d.index).FirstOrDefault();

        // Pages are created before the warp, so WarpPage targets an index inside the new page
        // count.
        _pagingView.CreateElements(detailModels.Length);
        _pagingView.WarpPage(starPageIndex);

        SetArrow();
    }

    public void OnClickNext()
    {
        _pagingView.NextPage();
    }

    public void OnClickPrev()
    {
        _pagingView.PrevPage();
    }

    public void OnValueChanged(ScrollRectPaging page)
    {
        SetArrow();
    }

    /// <summary>
    /// Both arrows start visible and are hidden at the ends; with pageCount 3, page 0 hides only
    /// left, page 2 hides only right, and page 1 shows both.
    /// </summary>
    private void SetArrow()
    {
        _left.SetActive(true);
        _right.SetActive(true);
        if (_pagingView.pageIndex == 0)
        {
            _left.SetActive(false);
        }
        if (_pagingView.pageIndex == _pagingView.pageCount - 1)
        {
            _right.SetActive(false);
        }
        // A single page has nowhere to go, so both arrows are hidden.
        if (_pagingView.pageCount == 1)
        {
            _left.SetActive(false);
            _right.SetActive(false);
        }
    }

    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        // The as cast leaves _dataCache null when other data is passed.
        _dataCache = data as CardDetailDialogData;
    }
}
