/*
 * Shows the result of powering up a card. The dialog compares the card's power with the master
 * card of the same BaseCardId one level lower and shows the voice line only when the card has a
 * voice. It then publishes the card as displayingPowerupCard, which is the card CardDetailDialog
 * reads for its CardPowerupResult view, and draws it with that display type. The cancel button and
 * the back button both set the decision to No.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CardPowerupDialogData : ReceivableDataBase
{
    public EvolutionsCardModel eCardModel;
}

public class CardPowerupDialog : DialogPresenter, IBackButton, IDataReceiver
{
    [SerializeField] private Button _cancel = null;
    [SerializeField] private Text _title = null;
    [SerializeField] private Text _resultText = null;
    [SerializeField] private Text _powerText = null;
    [SerializeField] private Text _voiceText = null;
    [SerializeField] private CardItemBase _cardItem = null;

    /// <summary>
    /// Replaced by the model from SetReceivableData before showing.
    /// </summary>
    private EvolutionsCardModel _cardModel = new EvolutionsCardModel();

    private void Start()
    {
        this._cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(this.gameObject);
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        _title.text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogTitle_CardPowerup");
        _resultText.text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_CardPowerupResult");
        // Finds the previous level of the same base card; for a level 3 card it looks up level 2.
        var base_power = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.Where(c => c.BaseCardId == _cardModel.GetCardMaster().BaseCardId && c.Level == _cardModel.GetCardMaster().Level - 1).FirstOrDefault();
        // The format receives the old power, the new power and the gain; 100 rising to 130 gives
        // 100, 130 and 30.
        _powerText.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_CardPowerupPowerText"), base_power.Power, _cardModel.GetCardMaster().Power, _cardModel.GetCardMaster().Power - base_power.Power);
        _voiceText.gameObject.SetActive(!string.IsNullOrEmpty(_cardModel.GetCardMaster().Voice));
        _voiceText.text = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_CardPowerupVoiceText");

        // Stored before SetInformation so that detail views opened for CardPowerupResult page over
        // this same card.
        SingletonMonoBehaviour<UserDataRepository>.Instance.displayingPowerupCard = _cardModel;
        _cardItem.SetInformation(_cardModel, CardItemBase.DisplayType.CardPowerupResult);
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _cardModel = (data as CardPowerupDialogData).eCardModel;
    }
}
