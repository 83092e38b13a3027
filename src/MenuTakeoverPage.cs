/*
 * Fetches the account's takeover code from the server before the page shows, then writes it into
 * the _code text once showing starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuTakeoverPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IBgEffect
{
    [SerializeField] private Text _code;

    /// <summary>
    /// Carries the code from OnPreShow to OnShowStart.
    /// </summary>
    private string _takeoverCode;

    private void Start()
    {
    }

    public override IEnumerator OnPreShow()
    {
        var api = ObservableClient.Get<TakeoverResponse>("auth/takeover", true);
        yield return api;
        // On error the field keeps its previous value, which is null the first time, and
        // OnShowStart displays that value instead.
        if(!api.HasError) _takeoverCode = api.Result.auth.TakeoverCode;
    }

    protected override void OnShowStart()
    {
        _code.text = this._takeoverCode;
        base.OnShowStart();
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Menu");
    }

    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://www.game.example/webview/help/menu.html#sub07");
    }

    string ILowerSubTitleParts.GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_Takeover");
    }

    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Red;
    }
}
