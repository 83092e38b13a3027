/*
 * Powers up one base card by spending one material card from the same card line, and shows the
 * result. SetReceivableData copies the incoming card and narrows the shared
 * displayingMaterialCards list to eligible materials. OnShowStart clears any selection and builds
 * the draggable list. A drop on the deck area selects the entry at CardItemBaseIndex and enables
 * the powerup button. PowerupTask confirms, posts the request, moves _cardModel to the next level
 * and plays the effect. The effect's callback runs FinishEffect, which shows the result, uses up
 * one material and rebuilds the page, unless the new level ends the flow.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UniRx;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;

public class CardPowerupPage : PagePresenter, IRightNavigationParts, IHelpParts, IUpperSubTitleParts, IBackButton, IBgEffect, IDataReceiver {

    /// <summary>
    /// Index into displayingMaterialCards; OnDropMaterial reads it to decide which entry was
    /// dropped.
    /// </summary>
    public int CardItemBaseIndex { get; set; }

    [SerializeField] private CardItemDropAreaEditingDeck _deckArea;
    [SerializeField] private Button _change;
    [SerializeField] private Button _powerup;
    [SerializeField] private CardItemBase _baseCard;
    [SerializeField] private CardItemBase _materialCard;
    [SerializeField] private GameObject _parent;
    [SerializeField] private GameObject _cardItemProto;
    [SerializeField] private GameObject _mask;
    /// <summary>
    /// Sprite state 0 means no material is set and 1 means a material is ready; DisplayUI and
    /// OnDropMaterial keep it in step with the _powerup button.
    /// </summary>
    [SerializeField] private UI_SpriteSwitch _poworupSwitch;
    [SerializeField] private PowerupEffectController powerupEffectController;
    
    /// <summary>
    /// The base card being powered up; after each successful request its CardId is moved to the
    /// next level's master entry.
    /// </summary>
    private EvolutionsCardModel _cardModel = new EvolutionsCardModel();

    private readonly List<GameObject> _materialCardsCache = new List<GameObject>();

    private void Start() {
        // Leaves the page through onBacked so a different base card can be picked.
        _change.OnClickAsObservable()
               .Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.onBacked())
               .AddTo(gameObject);
        
        _powerup.OnClickAsObservable()
                .Subscribe(_ => StartCoroutine(PowerupTask()))
                .AddTo(gameObject);
        
        _deckArea.dropTrigger.OnDropAsObservable()
                 .Subscribe(_ => OnDropMaterial())
                 .AddTo(gameObject);
    }

    private IEnumerator PowerupTask() {
        
        // Asks for confirmation when the material's master level is 1 or more: level 1 gives 1 + 1
        // = 2 and shows the dialog, while level 0 gives 1 and skips it.
        if((_materialCard.evolutionsModel.GetCardMaster().Level + 1) >= 2) {
            DialogPresenter alertDialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Double, new DoubleDialogData() { text = "Lv2以上のカードがセットされています。\nパワーアップして良いですか？" }); 
            yield return alertDialog.WaitForDecide();
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
            
            if(alertDialog.decisionType == DecisionType.No) {
                yield break;
            }
        }

        // The mask stays on through the effect and is lifted in FinishEffect, or below if the
        // request fails.
        _mask.SetActive(true);
        
        // The request names both the base card and the material card that is spent.
        Dictionary<string, string> Data = new Dictionary<string, string>();
        Data.Add("card_id", _cardModel.CardId.ToString());
        Data.Add("material_id", _materialCard.evolutionsModel.CardId.ToString());
        var api = ObservableClient.Post<EvolutionsCardResponse>("evolutions/", Data);
        // The guard and loading indicator last only while the request is in flight.
        using (GetGuardDisposable()) {
            using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable()) {
                yield return api;
            }
        }
        if (api.HasError) {
            _mask.SetActive(false);
            yield return ObservableClient.DialogHandler(api);
            yield break;
        }
        
        // Keeps the pre-powerup id, because _cardModel is overwritten on the next line and the
        // effect needs both before and after.
        var baseCard   = new EvolutionsCardModel { CardId = _cardModel.CardId };
        
        // Finds the master card in the same line one level up; for example, a base at level 2
        // resolves to the level 3 card with the same BaseCardId.
        _cardModel.CardId = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.Where(c => c.BaseCardId == _cardModel.GetCardMaster().BaseCardId && c.Level == (_cardModel.GetCardMaster().Level + 1)).FirstOrDefault().CardId;
        var result     = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.Where(m => m.CardId == _cardModel.CardId).FirstOrDefault();
        // The effect receives before, material and after in that order, and starts FinishEffect
        // itself when it completes.
        powerupEffectController.RunPowerUp(new MasterCardModel[]{ baseCard.GetCardMaster(), _materialCard.evolutionsModel.GetCardMaster(), result }, 
                                           () => StartCoroutine(FinishEffect()));
    }

    private IEnumerator FinishEffect()
    {
        _mask.SetActive(false);
        
        DialogPresenter dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.CardPowerup, new CardPowerupDialogData() { eCardModel = _cardModel });
        yield return dialog.WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

        // At level 4 or above the page is left at once and the material list is not rebuilt.
        if (_cardModel.GetCardMaster().Level >= 4) {
            SingletonMonoBehaviour<UIManager>.Instance.onBacked();
            yield break;
        }
        
        // Spends one copy locally; SetMaterialList skips entries whose Num is 0, so the last copy
        // drops out of the list.
        _materialCard.evolutionsModel.Num--;
        _materialCard.evolutionsModel.isSelected = false;
			
        DisplayUI();
        SetMaterialList();
    }

    /// <summary>
    /// Returns the page to the no-material state, so a new drop is needed before the next powerup.
    /// </summary>
    private void DisplayUI() {
        _baseCard.SetInformation(_cardModel, CardItemBase.DisplayType.CardPowerup);
        _materialCard.gameObject.SetActive(false);
        _poworupSwitch.Change(0);
        _powerup.enabled = false;
    }

    private void SetMaterialList() {
        // Destroys the items from the previous build before recreating them.
        _materialCardsCache.Destroy(true);
        _materialCardsCache.Clear();
        
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards == null) return;
        for(int i = 0 ; i < SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards.Count() ; ++i) {
            var eCardModel = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards[i];
            
            if(eCardModel.Num == 0) continue;
            
            var obj = _parent.Add(_cardItemProto, TransformCloneType.KeepOriginal, true);
            // Each item gets its index in displayingMaterialCards rather than its position on
            // screen, because skipped Num 0 entries leave gaps.
            obj.GetComponent<CardItemDraggable>().SetInformation(eCardModel, i, CardItemBase.DisplayType.CardPowerupDroppableList);
            _materialCardsCache.Add(obj);
        }
    }

    protected override void OnShowStart() {
        base.OnShowStart();
        // Clears leftover selections before the list is drawn.
        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards.ToList().ForEach(e => e.isSelected = false);
        DisplayUI();
        SetMaterialList();
    }

    private void OnDropMaterial() {
		// Ignores drops that carry no draggable item.
		if (CardItemDraggable.droppableItemBase == null) return;
		
        // Allows only one selection: every entry is cleared first, then the one at
        // CardItemBaseIndex is marked.
        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards.ToList().ForEach(e => e.isSelected = false);
        var item = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards[CardItemBaseIndex];
        item.isSelected = true;
        _materialCard.gameObject.SetActive(true);
        _materialCard.SetInformation(item, CardItemBase.DisplayType.CardPowerup);
        _poworupSwitch.Change(1);
        _powerup.enabled = true;
        
        // Rebuilds the list so the new selection state is shown.
        SetMaterialList();
    }

    string IRightNavigationParts.GetTitle() => SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Card");
    void IHelpParts.OnHelp() => Application.OpenURL("http://help.game.example/webview/help/card.html#sub03");
    string IUpperSubTitleParts.GetSubTitle() => SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_Powerup");
    void IBackButton.OnBack() => SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    BgEffectParts.ColorCategory IBgEffect.GetBgColor() => BgEffectParts.ColorCategory.Blue;
    void IDataReceiver.SetReceivableData(ReceivableDataBase data) {
        // Builds a new model from the incoming fields, so later CardId changes on _cardModel leave
        // the caller's object untouched.
        _cardModel  = new EvolutionsCardModel { 
            CardId = (data as CardCardPowerupPageData).eCardModel.CardId, 
            UsedNum = (data as CardCardPowerupPageData).eCardModel.UsedNum, 
            Num = (data as CardCardPowerupPageData).eCardModel.Num, 
            isSelected = (data as CardCardPowerupPageData).eCardModel.isSelected 
        };
        // Overwrites the shared list with materials from the same card line that are not in a deck
        // and have at least one copy.
        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards  = 
            SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards.Where(c => c.GetCardMaster().BaseCardId == _cardModel.GetCardMaster().BaseCardId && !c.InDeckCard() && c.Num >= 1).ToArray(); // base_card, not in_deck, num > 0
        // Shares the same _cardModel reference, so the CardId change in PowerupTask is also seen
        // through displayingPowerupCard.
        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPowerupCard                     = _cardModel;
    }
}
