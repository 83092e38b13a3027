/*
 * Shows the list of the user's decks. Before the page appears, OnPreShow fetches the decks with
 * their card sleeves into UserDataRepository, and when the page starts showing, the scroll list
 * gets one item per deck. The other members supply title, subtitle, help, back action and
 * background colour for the shared page frame.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class DeckTopPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IBgEffect
{
    [SerializeField] private InfiniteScrollEx _scroll;

    void Start()
    {
    }

    public override IEnumerator OnPreShow()
    {
        var api = ObservableClient.Get<DeckResponse>("decks?embed=cardsleeves", true);
        yield return api;
        SingletonMonoBehaviour<UserDataRepository>.Instance.decks = api.Result.Decks;
        SingletonMonoBehaviour<UserDataRepository>.Instance.cardSleeves = api.Result.Sleeves;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // One scroll item per deck, e.g. 4 stored decks give 4 items.
        _scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.decks.Count());
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Card");
    }

    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://help.example/webview/help/card.html#sub01");
    }

    string ILowerSubTitleParts.GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_Deck");
    }

    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Blue;
    }
}
