/*
 * Shop entry page with two buttons. One opens the gacha page in deck mode; the other opens the
 * paid item shop after an age check. The age check runs only while no birthday is stored in
 * PlayerPrefs. Once the birthday is saved as an eight-digit year-month-day string, later presses
 * go straight to the shop page, whose OnPreShow sends that string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ShopTopPage : PagePresenter, IRightNavigationParts, IHelpParts, IBgEffect
{
    #region SerializeField
    [SerializeField]
    private UI_ButtonWithHelp _gem;
    [SerializeField]
    private UI_ButtonWithHelp _deck;
    #endregion

    #region privat
    private void Start()
    {
        this._gem.button.OnClickAsObservable().Subscribe(_ => { StartCoroutine(OnGemTask()); }).AddTo(this.gameObject);
        this._deck.button.OnClickAsObservable().Subscribe(_ => {
            SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.GachaTop,
                data: new GachaTopPageData() { displayType = GachaTopPage.DisplayType.Deck });
        }).AddTo(this.gameObject);
    }

    private IEnumerator OnGemTask()
    {
        var birthdayString = PlayerPrefs.GetString("prefix_playerprefs_birthday", string.Empty);
        if(string.IsNullOrEmpty(birthdayString))
        {
            // Choosing No in either the entry or the confirm dialog ends the coroutine without
            // saving, so the check appears again on the next press.
            var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.AgeVerification) as AgeVerificationDialog;
            yield return dialog.WaitForDecide();
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
            if (dialog.decisionType == DecisionType.No)
            {
                yield break;
            }

            var confirm = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.AgeVerificationConfirm, 
                new AgeVerificationConfirmDialogData() { year = dialog.GetYear(), month = dialog.GetMonth(), day = dialog.GetDay() });
            yield return confirm.WaitForDecide();
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
            if (confirm.decisionType == DecisionType.No)
            {
                yield break;
            }

            // 生年月日取得
            birthdayString = string.Format("{0:D4}{1:D2}{2:D2}", int.Parse(dialog.GetYear()), int.Parse(dialog.GetMonth()), int.Parse(dialog.GetDay()));
            Debug.Log(birthdayString);
            // Stored under the same key that ShopContentPage reads for its shop request.
            PlayerPrefs.SetString("prefix_playerprefs_birthday", birthdayString);
        }

        SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.ShopContent);
    }
    #endregion

    #region IRightNavigationParts
    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Shop");
    }
    #endregion

    #region IHelpParts
    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://game.example/webview/help/shop.html");
    }
    #endregion

    #region IBgEffect
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Blue;
    }
    #endregion

    public override IEnumerator OnShowAwake()
    {
        // The base awake steps finish before the shop music starts.
        yield return base.OnShowAwake();

        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm("BGM_02", true);
    }
}
