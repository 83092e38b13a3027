/*
 * Shows a dialog with a battle card's master details next to its current battle state from
 * BattleCardItemDetail. The card comes through SetReceivableData and is read in OnShowStart.
 * Cancel and back both close it with a No decision.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BattleCurrentCardDetailDialog : DialogPresenter, IBackButton, IDataReceiver
    {
        [SerializeField] private CardItemDetail cardDetailPrefab = default;
        [SerializeField] private Transform cardDetailWrapper = default;
        private CardItemDetail cardDetail = default;
        [SerializeField] private BattleCardItemDetail battleCardDetail = default;
        [SerializeField] private Button cancel = default;

        private BattleCurrentCardDetailDialogData data = default;

        private void Start()
        {
            cancel.OnClickAsObservable().Subscribe(_ =>
            {
                OnCancel();
            }).AddTo(this);
        }

        private void OnCancel()
        {
            _decisionType = DecisionType.No;
        }

        void IBackButton.OnBack()
        {
            OnCancel();
        }

        void IDataReceiver.SetReceivableData(ReceivableDataBase data)
        {
            this.data = data as BattleCurrentCardDetailDialogData;
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();

            SetDisplayCard(data.card);
        }

        private void SetDisplayCard(BattleCardItem card)
        {
            if (cardDetail == null)
            {
                // Created once and reused when the dialog is shown again.
                cardDetail = Instantiate(cardDetailPrefab, cardDetailWrapper);
            }

            // The master view shows the base card, and the battle panel below shows current cost,
            // power and effects.
            cardDetail.SetInformation(card.GetMasterCard(), CardItemBase.DisplayType.Unspecified, true);

            battleCardDetail.SetInformation(card);
        }
    }
}
