/*
 * Shop page that swaps the Live2D character for a shop-keeper model while the page is open. On
 * show, the page enters shop mode, loads that model, crossfades it in and plays a random shop
 * line. On hide, it crossfades out, plays a closing line, leaves shop mode and reloads the model
 * for the user's current partner costume. DisplayModelTask turns the callback-based loader into
 * something the lifecycle coroutines can wait on.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using System;

public class CardTradePage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton {
        
    [SerializeField] private UI_ButtonWithHelp _cardToCoin;
    [SerializeField] private UI_ButtonWithHelp _coinToCard;

    private void Start() {
    }

    private IEnumerator DisplayModelTask(string inCharName, int inPartnerID) {
        // Wraps L2DDraw.Load, which reports through an observer, into a coroutine, so callers
        // resume only after loading ends.
        yield return Observable.FromCoroutine<string>((observer, cancellationToken) => SingletonMonoBehaviour<L2DDraw>.Instance
                                                    .Load(inCharName, inPartnerID, observer, cancellationToken))
                                                    .StartAsCoroutine();
    }
    
    public override IEnumerator OnShowAwake() {
        L2DDraw.SetShopMode();
        yield return DisplayModelTask("Doctor_1", 7);
    }

    protected override void OnShowStart() {
        base.OnShowStart();
        SingletonMonoBehaviour<L2DCrossFade>.Instance.CrossFadeDirect(true);

        StartCoroutine(SingletonMonoBehaviour<L2DDraw>.Instance.SayShop(UnityEngine.Random.Range(0, 2)));
    }
    
    protected override void OnHideStart() {
        base.OnHideStart();        
        SingletonMonoBehaviour<L2DCrossFade>.Instance.CrossFadeDirect(false);
    }

    public override IEnumerator OnHideAwake() {
        // The closing line plays out before shop mode ends and the partner model is reloaded.
        yield return SingletonMonoBehaviour<L2DDraw>.Instance.SayShop(2);
        L2DDraw.UnSetShopMode();
        
        yield return DisplayModelTask(SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetCostumeMaster().Live2dPath, SingletonMonoBehaviour<UserDataRepository>.Instance.common.PartnerId);
    }
    
    string IRightNavigationParts.GetTitle() => SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Shop");
    void IHelpParts.OnHelp() {
    }
    string ILowerSubTitleParts.GetSubTitle() => SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_CardTrade");
    void IBackButton.OnBack()               => SingletonMonoBehaviour<UIManager>.Instance.HidePage();
}
