/*
 * Shows a dialog saying that a card's skill has fired, with the card details above the message.
 * The data must arrive through SetReceivableData before OnShowStart reads it. Unless the cancel
 * button or back is used first, a three-second timer ends it with a No decision.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BattleCardSkillDialog : DialogPresenter, IBackButton, IDataReceiver
    {
        [SerializeField] private CardItemDetail cardDetailPrefab = default;
        [SerializeField] private Transform cardDetailWrapper = default;
        private CardItemDetail cardDetail = default;
        [SerializeField] private Text skillInvokeMessage = default;
        [SerializeField] private Button cancel = default;

        private BattleCardSkillDialogData data = default;

        private Coroutine closeTimerCoroutine = default;

        private void Start()
        {
            cancel.OnClickAsObservable().Subscribe(_ =>
            {
                OnCancel();
            }).AddTo(this);
        }

        private void OnCancel()
        {
            // Cancel, back and the timeout all end with a No decision, and a pending timer is
            // stopped.
            _decisionType = DecisionType.No;

            if (closeTimerCoroutine != null)
            {
                StopCoroutine(closeTimerCoroutine);
                closeTimerCoroutine = null;
            }
        }

        void IBackButton.OnBack()
        {
            OnCancel();
        }

        void IDataReceiver.SetReceivableData(ReceivableDataBase data)
        {
            this.data = data as BattleCardSkillDialogData;
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();

            SetDisplayCard(data.card, data.skill);

            closeTimerCoroutine = StartCoroutine(CloseTimerCoroutine());
        }

        private void SetDisplayCard(MasterCardModel card, MasterSkillModel skill)
        {
            if (cardDetail == null)
            {
                // Created once and reused when the dialog is shown again.
                cardDetail = Instantiate(cardDetailPrefab, cardDetailWrapper);
            }

            cardDetail.SetInformation(card, CardItemBase.DisplayType.Unspecified, true);
            
            skillInvokeMessage.text = $"「{card.Name}」の\n「{skill.Description}」\nが発動しました。";
        }

        private IEnumerator CloseTimerCoroutine()
        {
            yield return new WaitForSeconds(3);

            // Acts only if no decision has been made during the three seconds.
            if (_decisionType == null)
            {
                // Cleared before OnCancel so it does not try to stop this coroutine, which is
                // already finishing.
                closeTimerCoroutine = null;
                OnCancel();
            }
        }
    }
}
