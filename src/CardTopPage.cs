/*
 * Top menu for the card features. One button opens the deck top page. The other two open the card
 * list page additively, as a plain list or in powerup selection mode. Background music starts once
 * the base show step has finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets;
using System;

public class CardTopPage : PagePresenter, IRightNavigationParts, IHelpParts, IBgEffect {

    [SerializeField] private UI_ButtonWithHelp _deck;
    [SerializeField] private UI_ButtonWithHelp _cardList;
    [SerializeField] private UI_ButtonWithHelp _powerUp;

    private void Start() {
        _deck.button.OnClickAsObservable()
                    .Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.DeckTop))
                    .AddTo(gameObject);
        
        _cardList.button.OnClickAsObservable()
                        .Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.CardList, isAdditive: true, data: new CardListPageData{ displayType = CardListPage.DisplayType.CardList }))
                        .AddTo(gameObject);
        
        // Reuses the card list page; only displayType tells it to list cards for picking a powerup
        // base.
        _powerUp.button.OnClickAsObservable()
                       .Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.CardList, isAdditive: true, data: new CardListPageData{ displayType = CardListPage.DisplayType.CardPowerupList }))
                       .AddTo(gameObject);
    }
    
    string IRightNavigationParts.GetTitle() => SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Card");
    void IHelpParts.OnHelp()                => Application.OpenURL("http://help.game.example/webview/help/card.html");
    
    public override IEnumerator OnShowAwake() {
        yield return base.OnShowAwake();
        // Started after base.OnShowAwake has completed, so the music begins once the base show
        // step is done.
        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm("BGM_02", true);
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()      => BgEffectParts.ColorCategory.Blue;
}
