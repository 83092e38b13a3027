/*
 * Row in the deck list: shows a deck's name, its sleeve name and image, and whether it is the deck
 * in use. Setup opens the deck dialog for this deck and, once the player decides, closes it and
 * redraws the sleeve. Detail opens the deck detail page. Both buttons read the index cached by
 * UpdateItem.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DeckItem : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private Button _setup;
    [SerializeField]
    private Button _detail;
    [SerializeField]
    private Text _deckText;
    [SerializeField]
    private Text _cardSleeveText;
    [SerializeField]
    private Image _cardSleeveImage;
    [SerializeField]
    private GameObject _use;
    private int _indexCache;

    private void Start()
    {
        _setup.OnClickAsObservable().Subscribe(_ => StartCoroutine(OnSetUpTask())).AddTo(gameObject);
        _detail.OnClickAsObservable().Subscribe(_ => OnDetail()).AddTo(gameObject);
    }
    private IEnumerator OnSetUpTask()
    {
        // Waits until the dialog reports a decision before hiding it, so the sleeve redraw sees
        // any change made there.
        yield return SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Deck, new DeckDialogData() { deckIndex = _indexCache }, false).WaitForDecide();
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        DisplaySleeve();
    }
    private void OnDetail()
    {
        SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.DeckDetail, true, new DeckDetailPageData() { deckIndex = _indexCache });
    }
    private void DisplaySleeve()
    {
        var sleeveMaster = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache].GetUserCardSleeveModel().GetCardSleeveMaster();
        _cardSleeveText.text = sleeveMaster.Name;
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(sleeveMaster.ImgPath, ImageSize.S, _cardSleeveImage).Subscribe();
    }

    public void UpdateItem(int index)
    {
        _indexCache = index;
        var deck = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache];

        // Marked as in use when its id matches the deck id stored in the common user data.
        _use.SetActive(SingletonMonoBehaviour<UserDataRepository>.Instance.common.DeckId == deck.DeckId);
        _deckText.text = deck.Name;
        DisplaySleeve();
    }
}
