/*
 * Lists the cards of the content held in the repository's displayingGachaContent, in rows of five,
 * and adds a drop-rate panel when that content has rates. A non-empty Rate array marks it as a
 * gacha; an empty one marks it as a prebuilt deck, which changes the title, hides the rates and
 * makes the list taller. Only cancel or back closes it, with No.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GachaContentDialog : DialogPresenter, IBackButton
{
    /// <summary>
    /// List height with the rate panel visible; the deck layout uses the taller 720.
    /// </summary>
    private const float UPPER_SCROLL_Y = 550;
    private const float LOWER_SCROLL_Y = 720;

    [SerializeField] private Text _title;
    [SerializeField] private InfiniteScrollEx _scroll;
    [SerializeField] private RectTransform _scrollRect;
    [SerializeField] private GameObject _rate;
    [SerializeField] private Text[] _normal;
    [SerializeField] private Text[] _rare;
    [SerializeField] private Button _cancel;

    /// <summary>
    /// Card array last shown, kept to tell whether the scroll position must be reset.
    /// </summary>
    private int[] cardList;

    private void Start()
    {
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        var isGacha = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Rate.Length > 0;
        _title.text = isGacha ? "ガチャ内容一覧" : "構築済みデッキ内容一覧";

        // Rows are cards divided by five rounded up: 12 cards give ceil(2.4) = 3 rows.
        _scroll.RefreshItems(Mathf.CeilToInt(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent
            .Cards.Length / 5f));
        // A reference comparison: a new array resets the scroll to its start, while reopening the
        // same content keeps the user's position.
        if (cardList != SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Cards)
        {
            _scroll.ResetNormalizedPosition();
            cardList = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Cards;
        }

        _scrollRect.sizeDelta = new Vector2(_scrollRect.sizeDelta.x, isGacha ? UPPER_SCROLL_Y : LOWER_SCROLL_Y);

        _rate.SetActive(isGacha);

        // Normal rates come from the first entry with IsRare other than 1, rare rates from the
        // first with IsRare equal to 1; First throws if either is missing, and each array needs at
        // least four Text fields.
        if (isGacha)
        {
            _normal[0].text =
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Rate.First(x =>
                    x.IsRare != 1).Rare1 + "%";
            _normal[1].text =
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Rate.First(x =>
                    x.IsRare != 1).Rare2 + "%";
            _normal[2].text =
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Rate.First(x =>
                    x.IsRare != 1).Rare3 + "%";
            _normal[3].text =
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Rate.First(x =>
                    x.IsRare != 1).Rare4 + "%";

            _rare[0].text =
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Rate.First(x =>
                    x.IsRare == 1).Rare1 + "%";
            _rare[1].text =
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Rate.First(x =>
                    x.IsRare == 1).Rare2 + "%";
            _rare[2].text =
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Rate.First(x =>
                    x.IsRare == 1).Rare3 + "%";
            _rare[3].text =
                SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.Rate.First(x =>
                    x.IsRare == 1).Rare4 + "%";
        }
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }
}
