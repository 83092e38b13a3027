/*
 * Shows the user's decks one at a time and offers the actions for the deck on screen. OnPreShow
 * fetches the deck list, SetReceivableData picks the starting index and OnShowStart draws it.
 * _indexCache is the cursor every action reads: browse left and right, rename, make active, free
 * edit, auto build and leader change. The leader change arrives through a callback that is set on
 * _dialog in OnShowAwake and cleared in OnHideAwake. Each server action changes the local deck
 * data only when the request succeeds, then redraws through DisplayDeck.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

/// <summary>
/// Tells the page which entry of UserDataRepository.decks to show first.
/// </summary>
public class DeckDetailPageData : ReceivableDataBase {
    public int deckIndex;
}

public class DeckDetailPage : PagePresenter, IRightNavigationParts, IHelpParts, IUpperSubTitleParts, IBackButton, IDataReceiver, IBgEffect {

    [SerializeField] private Button _changeName;
    [SerializeField] private Button _left;
    [SerializeField] private Button _right;
    [SerializeField] private Button _use;
    [SerializeField] private Button _freeEdit;
    [SerializeField] private Button _autoEdit;
    
    [SerializeField] private GameObject _parent;
    [SerializeField] private GameObject _cardItemProto;
    
    [SerializeField] private Text _deckName;
    
    [SerializeField] private CardDetailDialog _dialog;
    
    /// <summary>
    /// Index into UserDataRepository.decks of the deck on screen; DisplayDeck moves it only after
    /// its bounds check.
    /// </summary>
    private int _indexCache;
    
    private readonly List<GameObject> _cardCache = new List<GameObject>();
    
    private void Start() {
        _changeName.OnClickAsObservable()
                   .Subscribe(_ => StartCoroutine(OnChangeNameTask()))
                   .AddTo(gameObject);
        
        // The left and right buttons pass the neighbouring index; DisplayDeck ignores it when it
        // is out of range.
        _left.OnClickAsObservable()
                   .Subscribe(_ => DisplayDeck(_indexCache - 1))
                   .AddTo(gameObject);
        
        _right.OnClickAsObservable()
                   .Subscribe(_ => DisplayDeck(_indexCache + 1))
                   .AddTo(gameObject);

        _use.OnClickAsObservable()
                .Subscribe(_ => StartCoroutine(OnUseTask()))
                .AddTo(gameObject);
        
        _freeEdit.OnClickAsObservable()
                 .Subscribe(_ => OnFreeEdit())
                 .AddTo(gameObject);
        
        _autoEdit.OnClickAsObservable()
                 .Subscribe(_ => StartCoroutine(OnAutoEditTask()))
                 .AddTo(gameObject);
    }

    private IEnumerator OnChangeNameTask() {
        // Starts from the current name and allows at most 8 characters.
        DialogPresenter dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Input, new InputDialogData { 
            title        = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogTitle_ChangeDeckName"), 
            introText    = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_ChangeDeckName"),
            initialValue = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache].Name,
            maxLength    = 8
        }); 
        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        if(dialog.decisionType == DecisionType.No) yield break;
        
        var suffix = "decks/" + $"{SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache].DeckId}/";
        // The new name is read from editingString after the dialog closes.
        Dictionary<string, string> Data = new Dictionary<string, string>(){
            {"name", SingletonMonoBehaviour<UserDataRepository>.Instance.editingString}
        };
        ObservableYieldInstruction<DefaultResponse> api = ObservableClient.Post<DefaultResponse>(suffix, Data);
        using (GetGuardDisposable()) {
            yield return api;
        }
        yield return ObservableClient.DialogHandler(api);
        if (!api.HasError) {
            SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache].Name = SingletonMonoBehaviour<UserDataRepository>.Instance.editingString;
            _deckName.text = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache].Name;
        } else {
            // On failure the rename dialog opens again in a new coroutine, so the user can retry
            // or cancel with No.
            StartCoroutine(OnChangeNameTask());
        }
    }

    private void DisplayDeck(int index) {
        // Out-of-range indexes do nothing; with 3 decks, index 3 or -1 is ignored and index 2 is
        // drawn.
        if(index < 0 || index >= SingletonMonoBehaviour<UserDataRepository>.Instance.decks.Length) return;
        
        using (GetGuardDisposable()) {
            _indexCache = index;
            // Also records the deck as displayingDeck in the repository.
            var deck = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingDeck = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache];
            _deckName.text = deck.Name;

            _cardCache.Destroy(true);
            _cardCache.Clear();
            bool isLeaderCardSet = false;
            foreach (UserCardModel model in deck.GetUserCardModels()) {
                // One item is made for each copy, so a card with Num 3 gives three items.
                for (int i = 0; i < model.Num; i++) {
                    GameObject obj = _parent.Add(_cardItemProto, TransformCloneType.KeepOriginal, true);
                    // Only the first item of the leader card gets the leader id, so the leader mark
                    // is drawn against that single item.
                    if(!isLeaderCardSet && model.CardId == deck.LeaderCardId) {
                        isLeaderCardSet = true;
                        obj.GetComponent<CardItemScrollable>().SetInformation(model, CardItemBase.DisplayType.DeckDetail, deck.LeaderCardId);
                    } else {
                        obj.GetComponent<CardItemScrollable>().SetInformation(model, CardItemBase.DisplayType.DeckDetail);
                    }
                    _cardCache.Add(obj);
                }
            }
    
            // Each arrow is shown only when a deck exists on that side; with 3 decks, index 2
            // hides the right arrow.
            _left.gameObject.SetActive( _indexCache > 0);
            _right.gameObject.SetActive(_indexCache < SingletonMonoBehaviour<UserDataRepository>.Instance.decks.Length - 1);

            // State 1 marks the deck that is already the user's active deck, and state 0 marks any
            // other deck.
            _use.GetComponent<UI_SpriteSwitch>().Change(deck.DeckId != SingletonMonoBehaviour<UserDataRepository>.Instance.common.DeckId ? 0 : 1);
        }
    }

    private IEnumerator OnUseTask() {
        var model = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache];
        // Nothing is sent when this deck is already active.
        if(model.DeckId == SingletonMonoBehaviour<UserDataRepository>.Instance.common.DeckId) yield break;
        
        Dictionary<string, string> Data = new Dictionary<string, string>();
        Data.Add("deck_id", $"{model.DeckId}");
        var api = ObservableClient.Post<CommonResponse>("commons", Data);
        using (GetGuardDisposable()) {
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable()) {
                yield return api;
            }
        }
        yield return ObservableClient.DialogHandler(api);
        if (!api.HasError) {
            // Replaces the common user data with the server's copy, then compares the deck against
            // the new active DeckId.
            SingletonMonoBehaviour<UserDataRepository>.Instance.common = api.Result.Commons;
            _use.GetComponent<UI_SpriteSwitch>().Change(model.DeckId != SingletonMonoBehaviour<UserDataRepository>.Instance.common.DeckId ? 0 : 1);
        }
    }
    
    private void OnFreeEdit() {
        // Hands the current index to the edit page so it opens the same deck.
        SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.DeckEdit, true, new DeckEditPageData { deckIndex = _indexCache });
    }

    private IEnumerator OnAutoEditTask() {
        DialogPresenter dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.DeckAuto); 
        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        if(dialog.decisionType == DecisionType.No) yield break;
        
        // The request path carries the deck id and the repository's autoType.
        ObservableYieldInstruction<DeckEditResponse> api = ObservableClient.Post<DeckEditResponse>($"decks/{SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache].DeckId}/auto/{SingletonMonoBehaviour<UserDataRepository>.Instance.autoType}");
        using (GetGuardDisposable()) {
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable()) {
                yield return api;
            }
        }
        yield return ObservableClient.DialogHandler(api);
        if (!api.HasError) {
            // Applies the server's card list and leader to the local deck before redrawing.
            SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache].SetCardIdString(api.Result.Decks.Decks);
            SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache].LeaderCardId = api.Result.Decks.LeaderCardId;
            DisplayDeck(_indexCache);
        }
    }
    
    /// <summary>
    /// Handed to _dialog as its leader change callback; onCompleted runs only after a successful
    /// change.
    /// </summary>
    private void OnChangeLeaderCardId(MasterCardModel cardModel, IDisposable disposable, Action onCompleted) {
        StartCoroutine(ChangeLeaderCardIdTask(cardModel, disposable, onCompleted));
    }
    private IEnumerator ChangeLeaderCardIdTask(MasterCardModel cardModel, IDisposable disposable, Action onCompleted) {
        var deckModel = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache];
        // Choosing the current leader releases the disposable and sends nothing.
        if(cardModel.CardId == deckModel.LeaderCardId) {
            disposable.Dispose();
            yield break;
        }

        Dictionary<string, string> json = new Dictionary<string, string> { { "leader_card_id", $"{cardModel.CardId}" } };
        var api = ObservableClient.Post<DefaultResponse>($"decks/{deckModel.DeckId}", json);
        // The caller's disposable is released once the request ends, whether it succeeded or not.
        using(disposable) {            
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable()) {
                yield return api;
            }
        }
        yield return ObservableClient.DialogHandler(api);
        if (!api.HasError) {
            deckModel.LeaderCardId  = cardModel.CardId;
            DisplayDeck(_indexCache);
            onCompleted();
        }
    }
    
    /// <summary>
    /// Replaces the local deck list with the server's before the page appears, so indexes and names
    /// are current.
    /// </summary>
    public override IEnumerator OnPreShow() {
        var api = ObservableClient.Get<DeckResponse>("decks", true);
        yield return api;
        SingletonMonoBehaviour<UserDataRepository>.Instance.decks = api.Result.Decks;
    }

    public override IEnumerator OnShowAwake() {
        // Registered for as long as the page is shown and removed again in OnHideAwake.
        _dialog.OnChangeLeaderCardId = OnChangeLeaderCardId;
        yield break;
    }
    
    protected override void OnShowStart() {
        base.OnShowStart();
        DisplayDeck(_indexCache);
    }

    public override IEnumerator OnHideAwake() {
        _dialog.OnChangeLeaderCardId = null;
        
        yield break;
    }

    string IRightNavigationParts.GetTitle() => SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Card");
    void IHelpParts.OnHelp()               => Application.OpenURL("http://help.game.example/webview/help/card.html#sub01");
    string IUpperSubTitleParts.GetSubTitle() => SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_DeckDetail");
    void IBackButton.OnBack()                  => SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    void IDataReceiver.SetReceivableData(ReceivableDataBase data) {
        // Only sets the starting index; OnShowStart draws it later.
        _indexCache = (data as DeckDetailPageData).deckIndex;
    }
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()      => BgEffectParts.ColorCategory.Blue;
}
