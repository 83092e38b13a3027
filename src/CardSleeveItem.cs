/*
 * Row in a sleeve picker: shows one owned sleeve's image and marks it when it is the sleeve of the
 * deck the dialog is editing. On submit it asks the dialog to switch that deck to this sleeve.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CardSleeveItem : MonoBehaviour, IScrollItem
{
    [SerializeField]
    private DeckDialog dialog;
    [SerializeField]
    private RawImage _image;
    [SerializeField]
    private GameObject _select;
    [SerializeField]
    private Button _submit;

    private UserCardSleeveModel _modelCache;

    private void Start()
    {
        _submit.OnClickAsObservable().Subscribe(_ =>
        {
            // Run on the UI manager rather than on this row, so the coroutine does not stop if
            // this row is deactivated.
            SingletonMonoBehaviour<UIManager>.Instance.StartCoroutine(dialog.ChangeSleeve(_modelCache));
        }).AddTo(gameObject);
    }

    void IScrollItem.UpdateItem(int index)
    {
        // index is the sleeve index; the model is cached for the click handler.
        _modelCache = SingletonMonoBehaviour<UserDataRepository>.Instance.cardSleeves[index];
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_modelCache.GetCardSleeveMaster().ImgPath, ImageSize.S, _image).Subscribe();

        var deck = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[dialog._indexCache];
        _select.SetActive(_modelCache.SleeveId == deck.SleeveId);
    }

}
