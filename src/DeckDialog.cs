/*
 * Shows a summary of one deck, chosen by the index in DeckDialogData, along with its sleeve list.
 * It fills in the deck name and sleeve name, then writes card counts per cost, race and element
 * into the Text children of three containers. The detail button closes the dialog and opens the
 * DeckDetail page for the same index. ChangeSleeve posts the new sleeve to the server and, only on
 * success, updates the local deck and the view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DeckDialogData : ReceivableDataBase
{
    public int deckIndex = 0;
}

public class DeckDialog : DialogPresenter, IBackButton, IDataReceiver
{
    [SerializeField] private Button _cancel = null;
    [SerializeField] private Button _detail = null;
    [SerializeField] private GameObject _costParent = null;
    [SerializeField] private GameObject _raceParent = null;
    [SerializeField] private GameObject _elementParent = null;
    [SerializeField] private Text _deckName = null;

    [SerializeField] private Text _cardSleeveName;
    [SerializeField] private InfiniteScrollEx _scroll = null;

    public int _indexCache { get; private set; }

    private void Start()
    {
        this._cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(this.gameObject);
        this._detail.OnClickAsObservable().Subscribe(_ => OnDetail()).AddTo(this.gameObject);
    }

    /// <summary>
    /// Texts are filled in descendant order, and the i-th text shows the count for key i, or for
    /// key i+1 when zero is excluded. For example, three texts with {1:4, 3:2} and zero excluded
    /// show 4, 0 and 2. Keys beyond the number of texts are not shown.
    /// </summary>
    private void SetNumber(GameObject parent, Dictionary<int, int> numDic, bool isIncludeZero)
    {
        var array = parent.Descendants().Select(x => x.GetComponent<Text>()).Where(x => x != null).ToArray();

        for (int i = 0; i < array.Length; i++)
        {
            var key = isIncludeZero ? i : i + 1;
            var num = numDic.ContainsKey(key) ? numDic[key] : 0;

            array[i].text = num.ToString();
        }
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    private void OnDetail()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

        SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.DeckDetail, true, new DeckDetailPageData() { deckIndex = _indexCache });
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        // Uses the index stored by SetReceivableData.
        var deck = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache];

        _deckName.text = deck.Name;
        _cardSleeveName.text = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCardSleeves.Where(s => s.Id == deck.SleeveId).FirstOrDefault().Name;
        // カード別ごとの数を算出して格納。
        SetNumber(_costParent, deck.GetUserCardModels().GroupBy(x => x.GetCardMaster().Cost).ToDictionary(x => x.Key, x => x.Sum(t => t.Num)), true);
        // Counts sum each card's Num, so a card held twice counts as 2; race and element keys
        // start at 1, while cost also shows 0.
        SetNumber(_raceParent, deck.GetUserCardModels().GroupBy(x => x.GetCardMaster().Race).ToDictionary(x => x.Key, x => x.Sum(t => t.Num)), false);
        SetNumber(_elementParent, deck.GetUserCardModels().GroupBy(x => x.GetCardMaster().Element).ToDictionary(x => x.Key, x => x.Sum(t => t.Num)), false);

        // The list has one item per owned sleeve and scrolls back to the start on each showing.
        _scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.cardSleeves.Count());
        _scroll.ResetNormalizedPosition();
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _indexCache = (data as DeckDialogData).deckIndex;
    }

    public IEnumerator ChangeSleeve(UserCardSleeveModel model)
    {
        UserDeckModel deckModel = SingletonMonoBehaviour<UserDataRepository>.Instance.decks[_indexCache];

        // POST内容。
        var data = new Dictionary<string, string>
        {
            { "sleeve_id", model.SleeveId.ToString() }
        };
        // The request is created here but is only awaited inside the guard below.
        var api = ObservableClient.Post<DefaultResponse>(string.Format("decks/{0}", deckModel.DeckId), data, false);
        // 通信中のローディングアイコン表示。
        using (GetGuardDisposable())
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            // The guard and the loading icon last only for the request and are released before the
            // shared result handling runs.
            yield return api;
        }
        // 通信処理共通。
        yield return ObservableClient.DialogHandler(api);

        // On error the local deck keeps its old sleeve, so the list and the name stay in step with
        // the server.
        if (!api.HasError)
        {
            deckModel.SleeveId = model.SleeveId;

            _scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.cardSleeves.Count());
            _cardSleeveName.text = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCardSleeves.Where(s => s.Id == deckModel.SleeveId).FirstOrDefault().Name;
        }
    }
}
