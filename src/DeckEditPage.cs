/*
 * Drives the deck-editing screen: one saved deck and the owned card pool are loaded into editing
 * state on the shared UserDataRepository, cards move between deck and library by drag-and-drop or
 * by card id, and the result is posted to the server. DisplayUI seeds editingDeck, editingCards
 * and editingRawCards. Each edit changes editingDeck and editingRawCards and then runs Refresh,
 * which rebuilds the filtered, sorted editingCards and redraws both lists, the card count and the
 * per-cost tallies. _indexCache is set through SetReceivableData before the page shows; it picks
 * the deck to edit and the slot a successful save writes back to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;
using UnityEngine.EventSystems;

public class DeckEditPage : PagePresenter, IRightNavigationParts, IHelpParts, IBackButton, IDataReceiver, IBgEffect
{
    [SerializeField] private CardItemDropAreaEditingDeck _deckArea;
    [SerializeField] private CardItemDropAreaEditingCard _listArea;
    [SerializeField] private Button _save;
    [SerializeField] private Button _filter;
    [SerializeField] private Button _sort;
    [SerializeField] private Button _all;
    [SerializeField] private InfiniteScrollEx _deckList;
    [SerializeField] private InfiniteScrollEx _cardList;
    [SerializeField] private Text _deckName;
    [SerializeField] private Text _deckNum;
    [SerializeField] private GameObject _costParent;
    [SerializeField] private CardDetailDialog _dialog;

    /// <summary>
    /// Index into UserDataRepository.decks of the deck being edited; DisplayUI reads it and
    /// OnSaveTask stores the saved deck back at the same index.
    /// </summary>
    private int _indexCache;
    /// <summary>
    /// Set after the sort/filter dialog closes so that the next Refresh scrolls the card list back
    /// to the top once and then clears the flag.
    /// </summary>
    private bool isSort;

    void Start()
    {
        //ドラッグ中判定
        this.ObserveEveryValueChanged(_ => CardItemDraggable.droppableItem != null)
            .ThrottleFrame(1)
            .Subscribe(x =>
            {
                // Both drop areas are visible only while a draggable item is held; the condition
                // is re-checked every frame, and only changes pass through ThrottleFrame(1) before
                // reaching here.
                DisplayDropArea(x);
            })
            .AddTo(gameObject);

        _deckArea.dropTrigger.OnDropAsObservable()
            .Subscribe(_ =>
            {
                // No id is passed, so OnDropDeck takes the card from the item currently being
                // dragged.
                OnDropDeck();
            })
            .AddTo(gameObject);

        _listArea.dropTrigger.OnDropAsObservable()
            .Subscribe(_ =>
            {
                // Same as the deck drop but in reverse: one copy goes from the deck back to the
                // library.
                OnDropList();
            })
            .AddTo(gameObject);

        _save.OnClickAsObservable()
            .Subscribe(_ =>
            {
                StartCoroutine(OnSaveTask());
            })
            .AddTo(gameObject);

        _filter.OnClickAsObservable()
            .Subscribe(_ =>
            {
                StartCoroutine(OnSortFilterTask(SortFilterDialog.DisplayType.Filter));
            })
            .AddTo(gameObject);

        _sort.OnClickAsObservable()
            .Subscribe(_ =>
            {
                StartCoroutine(OnSortFilterTask(SortFilterDialog.DisplayType.Sort));
            })
            .AddTo(gameObject);

        _all.OnClickAsObservable()
            .Subscribe(_ =>
            {
                AllList();
            })
            .AddTo(gameObject);
    }

    private void DisplayUI(int index)
    {
        _indexCache = index;

        // The deck at decks[index] itself is only replaced by OnSaveTask after a successful save;
        // editing works on the DeepCopy results.
        var deckTemp = BinaryUtil.DeepCopy(SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache]);
        var cardTemp = BinaryUtil.DeepCopy(SingletonMonoBehaviour<UserDataRepository>.Instance.cards);

        foreach (var card in deckTemp.GetUserCardModels())
        {
            // SubtractSelf runs once per deck entry against the pool, so the library is built from
            // the owned cards minus what the deck already holds.
            cardTemp = card.SubtractSelf(cardTemp);
        }

        // ライブラリ表示対象カードのみ表示リストに追加
        cardTemp = cardTemp.Where(c => SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.FirstOrDefault(m => m.BaseCardId == c.GetCardMaster().BaseCardId).LibraryFlg == 1 && !(c.Num < 1)).ToArray();

        // editingRawCards is the unfiltered library that drops and AllList change; editingCards is
        // rebuilt from it by every Refresh, so both can start as the same array.
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck = deckTemp;
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingCards = cardTemp;
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingRawCards = cardTemp; // コスト計算用リスト

        StartCoroutine(Refresh());
    }

    private IEnumerator Refresh()
    {
        // Applies the current display filter to the full library; the query runs only when ToArray
        // is reached below.
        var editingCards = SingletonMonoBehaviour<UserDataRepository>.Instance.editingRawCards.Where(x => ModelsUtil.GetFilterResult(x, SingletonMonoBehaviour<UserDataRepository>.Instance.displayFilter));

        // The sort key comes from the chosen category in either direction, and ties always fall
        // back to ascending CardId so equal keys keep a fixed order.
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.displayOrderCategory == OrderCategory.Asc) {
            editingCards = editingCards.OrderBy(x => ModelsUtil.GetSortResult(x, SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory)).ThenBy(x => x.CardId);
        }
        else {
            editingCards = editingCards.OrderByDescending(x => ModelsUtil.GetSortResult(x, SingletonMonoBehaviour<UserDataRepository>.Instance.displaySortCategory)).ThenBy(x => x.CardId);
        }

        SingletonMonoBehaviour<UserDataRepository>.Instance.editingCards = editingCards.ToArray();

        // The list shows two cards per row, so rows = ceil(entries / 2); e.g. 5 distinct deck
        // entries give 3 rows. This counts entries, not copies.
        _deckList.RefreshItems(Mathf.CeilToInt(SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels().Length / 2f));

        yield return new WaitForFixedUpdate(); // スクロール位置戻し後の描画処理が走る前にprefabを削除されてエラーを吐かないための水増し

        // Same two-per-row sizing for the filtered library, e.g. 8 entries give 4 rows.
        _cardList.RefreshItems(Mathf.CeilToInt(SingletonMonoBehaviour<UserDataRepository>.Instance.editingCards.Length / 2f));

        // The scroll position is reset only after the sort/filter dialog, so ordinary drops keep
        // the user's place in the list.
        if (this.isSort)
        {
            this.isSort = false;
            _cardList.ResetNormalizedPosition();
        }

        // UI更新
        _deckName.text = SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.Name;
        // Deck size is the sum of Num over all entries, shown against a fixed 20; e.g. entries
        // with Num 3 and 2 show "5/20".
        _deckNum.text = string.Format("{0}/20", SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels().Select(x => x.Num).Sum());

        // The Text components under _costParent are taken in hierarchy order; the i-th one shows
        // the number of deck cards with cost i.
        var textList = _costParent.Descendants().Select(x => x.GetComponent<Text>()).Where(x => x != null).ToArray();
        // Copies are summed per cost; e.g. two cost-2 entries with Num 1 and 3 give costList[2] =
        // 4. A cost with no cards shows 0, and a cost higher than the number of Text slots is not
        // shown.
        var costList = SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels().GroupBy(x => x.GetCardMaster().Cost).ToDictionary(x => x.Key, x => x.Sum(t => t.Num));
        for (int i = 0; i < textList.Length; i++)
        {
            var count = costList.ContainsKey(i) ? costList[i] : 0;
            textList[i].text = count.ToString();
        }
    }

    /// <summary>
    /// Adds one copy to the deck. A _cardId of 0 means the card comes from the dragged item; any
    /// other value names the card directly.
    /// </summary>
    public void OnDropDeck(int _cardId = 0)
    {
        UserCardModel addTarget = new UserCardModel();

        if (_cardId == 0)
        {
            // ドロップ対象がデッキ編集画面クラス配下のオブジェクトでない場合無効
            if (CardItemDraggable.droppableItemBase.GetComponentInParent<CardItemGroupEditingCard>() == null)
            {
                return;
            }

            var item = CardItemDraggable.droppableItemBase.GetComponent<CardItemDraggable>();
            // Exactly one copy moves per drop, even when the dragged library item holds several.
            addTarget = new UserCardModel() { CardId = item.userModel.CardId, Num = 1 };
        }
        else
        {
            addTarget = new UserCardModel() { CardId = _cardId, Num = 1 };
        }
        // Copies are counted across every deck entry sharing the CommonCardId, so different card
        // ids of the same common card count toward one limit; from 3 copies on, the drop is
        // ignored.
        int cardCount_tmp = SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels()
            .Where(x => x.GetCardMaster().CommonCardId == addTarget.GetCardMaster().CommonCardId)
            .Select(x => x.Num).Sum();
        if (cardCount_tmp >= 3) return;
        
        // The deck keeps its cards as an id string, so the list returned by AddSelf is written
        // back through SetCardIdString, and the library then loses the same copy.
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.SetCardIdString(addTarget.AddSelf(SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels()));
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingRawCards = addTarget.SubtractSelf(SingletonMonoBehaviour<UserDataRepository>.Instance.editingRawCards);

        // When the deck holds exactly one entry after the add, that card becomes the leader;
        // adding a second copy of that only card sets the same id again.
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels().Length == 1) {
            SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId = addTarget.CardId;
        }

        StartCoroutine(Refresh());
    }

    /// <summary>
    /// Inverse of OnDropDeck: one copy leaves the deck and returns to the library, with the same
    /// meaning for a _cardId of 0.
    /// </summary>
    public void OnDropList(int _cardId = 0)
    {
        UserCardModel addTarget = new UserCardModel();
        int cardCount_tmp = 0;

        if (_cardId == 0)
        {
            // ドロップ対象がデッキ編集画面クラス配下のオブジェクトでない場合無効
            if (CardItemDraggable.droppableItemBase.GetComponentInParent<CardItemGroupEditingDeck>() == null)
            {
                return;
            }

            var item = CardItemDraggable.droppableItemBase.GetComponent<CardItemDraggable>();
            // cardCount_tmp holds the copies of this card in the deck before removal; it decides
            // below whether the leader is losing its last copy.
            cardCount_tmp = item.userModel.Num;
            addTarget = new UserCardModel() { CardId = item.userModel.CardId, Num = 1 };
        }
        else
        {
            cardCount_tmp = SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels().FirstOrDefault(e => e.CardId == _cardId).Num;
            addTarget = new UserCardModel() { CardId = _cardId, Num = 1 };
        }
        
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.SetCardIdString(addTarget.SubtractSelf(SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels()));
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingRawCards = addTarget.AddSelf(SingletonMonoBehaviour<UserDataRepository>.Instance.editingRawCards);

        // The leader changes only when its last copy was removed (count before ≤ 1). It passes to
        // the first remaining entry, or to 0 when the deck is empty; e.g. a leader that had 2
        // copies stays leader.
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId == addTarget.CardId && cardCount_tmp <= 1) {
            if (SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels().Length >= 1)
            {
                SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId = SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels().FirstOrDefault().CardId;
            }
            else
            {
                SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId = 0;
            }
        }

         StartCoroutine(Refresh());
    }

    void AllList()
    {
        // 編集中カードをライブラリに戻す処理
        // デッキ内カードをUserCardModel型で取得後　一括で編集途中ライブラリに加算しデッキリセット.
        var deck = new UserDeckModel() { Cards = SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.Cards };

        // Each entry goes back with its full Num, so the library regains every copy before the
        // deck is cleared below.
        foreach (var card in deck.GetUserCardModels())
        {
            SingletonMonoBehaviour<UserDataRepository>.Instance.editingRawCards = card.AddSelf(SingletonMonoBehaviour<UserDataRepository>.Instance.editingRawCards);
        }
        // デッキ内カードIDとリーダーカードIDをリセット処理
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.SetCardIdString(new UserCardModel[0]);
        SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId = 0;

        StartCoroutine(Refresh());
    }

    void DisplayDropArea(bool display)
    {
        _deckArea.gameObject.SetActive(display);
        _listArea.gameObject.SetActive(display);
    }

    /// <summary>
    /// Posts the deck's cards and leader. On success the edited deck replaces decks[_indexCache].
    /// If this deck is already the active one, a saved notice is shown; otherwise the user is asked
    /// whether to make it active, which posts to commons and updates common.
    /// </summary>
    private IEnumerator OnSaveTask()
    {
        var url = string.Format("decks/{0}", SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.DeckId);

        // When the deck's Cards string is null or empty, this fixed value is posted in its place.
        var card = "1000010";
        if (!String.IsNullOrEmpty(SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.Cards)) {
            card = SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.Cards;
        }

        var data = new Dictionary<string, string>(){
            {"cards", card},
            {"leader_card_id", SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId.ToString()}
        };

        var api = ObservableClient.Post<DefaultResponse>(url, data);
        // The input guard and the loading indicator last only while the request is pending; they
        // are disposed before any error dialog appears.
        using (GetGuardDisposable())
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return api;
        }
        yield return ObservableClient.DialogHandler<DefaultResponse>(api);
        // On error the coroutine stops here, so the stored deck keeps its old value and the
        // active-deck steps are skipped.
        if (!api.HasError)
        {
            SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache] = SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck;
        }
        else
        {
            yield break;
        }
        // The active deck is identified by common.DeckId; when it already matches, no active-deck
        // prompt is shown.
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.DeckId == SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.DeckId)
        {
            var saveDialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Single, new SingleDialogData() {text = "デッキを保存しました", errorCode = 0});
            yield return saveDialog.WaitForDecide();
            yield return new WaitWhile(()=>saveDialog.decisionType == DecisionType.Yes);
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
            yield break;
        }
        var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.DeckSet);
        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

        // Declining leaves the active deck as is; any other decision posts this deck's id to
        // commons.
        if (dialog.decisionType == DecisionType.No)
        {
            yield break;
        }

        data = new Dictionary<string, string>(){
            {"deck_id", SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.DeckId.ToString()},
        };
        var DeckUseApi = ObservableClient.Post<CommonResponse>("commons", data);
        using (GetGuardDisposable())
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return DeckUseApi;
        }
        yield return ObservableClient.DialogHandler<CommonResponse>(DeckUseApi);
        if (!DeckUseApi.HasError)
        {
            // The commons returned by the server replace the stored common, so the active-deck
            // check above sees the new deck next time.
            SingletonMonoBehaviour<UserDataRepository>.Instance.common = DeckUseApi.Result.Commons;
        }
    }

    private IEnumerator OnSortFilterTask(SortFilterDialog.DisplayType displayType)
    {
        var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.SortFilter, new SortFilterDialogData { displayType = displayType });
        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

        // Each button's sprite goes to state 1 when its setting differs from the default and to
        // state 0 otherwise.
        _filter.GetComponent<UI_SpriteSwitch>().Change(SortFilterDialog.IsFilterDefault() ? 0 : 1);
        _sort.GetComponent<UI_SpriteSwitch>().Change(SortFilterDialog.IsSortDefault() ? 0 : 1);

        // isSort is set after any close of the dialog, even when nothing changed, so the card list
        // always returns to the top.
        isSort = true;

        StartCoroutine(Refresh());
    }

    private void OnChangeLeaderCardId(MasterCardModel cardModel, IDisposable disposable, Action onCompleted)
    {
        StartCoroutine(ChangeLeaderCardIdTask(cardModel, disposable, onCompleted));
    }

    /// <summary>
    /// リーダーカードID変更処理.
    /// </summary>
    /// <param name="cardModel">CardModel.</param>
    private IEnumerator ChangeLeaderCardIdTask(MasterCardModel cardModel, IDisposable disposable, Action onCompleted)
    {
        // Nothing changes when the card is already the leader or is not in the deck; the
        // disposable is released at once and onCompleted is not called.
        if (cardModel.CardId == SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId || !SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels().Any(x => x.CardId == cardModel.CardId))
        {
            disposable.Dispose();
            yield break;
        }

        SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId = cardModel.CardId;

        StartCoroutine(Refresh());

        // using releases the disposable once onCompleted returns, even if onCompleted throws.
        using (disposable)
        {
            onCompleted();
        }
    }

    public override IEnumerator OnPreShow()
    {
        // The deck list is fetched with cards embedded; both collections in the repository are
        // replaced before the page shows.
        var api = ObservableClient.Get<DeckResponse>("decks?embed=cards", true);
        yield return api;
        SingletonMonoBehaviour<UserDataRepository>.Instance.decks = api.Result.Decks;
        SingletonMonoBehaviour<UserDataRepository>.Instance.cards = api.Result.Cards;
        // Filter and sort are reset on each load, so the buttons and the library start in their
        // default state.
        SortFilterDialog.SetFilterDefault();
        SortFilterDialog.SetSortDefault();
    }

    public override IEnumerator OnShowAwake()
    {
        // The detail dialog's leader-change callback points at this page only while it is shown;
        // OnHideAwake clears it.
        _dialog.OnChangeLeaderCardId = OnChangeLeaderCardId;
        yield break;
    }
    protected override void OnShowStart()
    {
        base.OnShowStart();
        // _indexCache must already hold the target deck, normally set by SetReceivableData when
        // the page is opened with DeckEditPageData.
        DisplayUI(_indexCache);
        _deckList.ResetNormalizedPosition();
        _cardList.ResetNormalizedPosition();
    }

    public override IEnumerator OnHideAwake()
    {
        _dialog.OnChangeLeaderCardId = null;
        yield break;
    }

    #region IRightNavigationParts, IHelpParts, IBackButton, IDataReceiver, IBgEffect

    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://help.example/webview/help/card.html#sub01");
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Card");
    }

    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _indexCache = (data as DeckEditPageData).deckIndex;
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Blue;
    }

    #endregion
}
