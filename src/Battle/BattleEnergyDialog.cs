/*
 * Lets the player page through a list of cards one at a time using flick gestures. It shows a
 * detail view of the current card and a position counter. The list arrives through
 * SetReceivableData and is applied when the dialog starts showing, which resets the view to the
 * first card. One detail instance is created from the prefab on first use and reused, and each
 * page change feeds it the current card's master data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BattleEnergyDialogData : ReceivableDataBase
    {
        public List<CardStatus> cards;
    }
    
    public class BattleEnergyDialog : DialogPresenter, IBackButton, IDataReceiver
    {
        [SerializeField]
        private CardItemDetail cardDetailPrefab;
        
        [SerializeField]
        private Transform cardDetailWrapper;
        /// <summary>
        /// Created on first display and reused for every later card, including later showings of
        /// the dialog.
        /// </summary>
        private CardItemDetail cardDetail;
        
        [SerializeField]
        private Text energyCount;


        // ① 表示するデータ構造（全部の魔法カード）
        private BattleEnergyDialogData data;
        // ② 表示するデータのリスト（魔法カードの表示順）
        private List<CardStatus> cards;
        /// <summary>
        /// Zero-based position in cards; the flick handlers keep it between 0 and cards.Count - 1.
        /// </summary>
        private int cardIndex;
        
        // Start is called before the first frame update
        private void Start()
        {
            // Requires a Flick component on this same GameObject.
            var flick = GetComponent<Flick>();
            flick.OnNext += OnNext;
            flick.OnPrev += OnPrev;
        }

        private void OnCancel()
        {
            _decisionType = DecisionType.No;
        }

        private void OnNext()
        {
            // At the last card the index stays put but the view is still refreshed, so flicking
            // past the end changes nothing visible.
            if(cardIndex < cards.Count - 1)
            {
                cardIndex++;
            }

            UpdateCardDetail();
            UpdateEnergyCount();
        }

        private void OnPrev()
        {
            if(cardIndex > 0)
            {
                cardIndex--;
            }

            UpdateCardDetail();
            UpdateEnergyCount();
        }

        void IBackButton.OnBack()
        {
            OnCancel();
        }
        void IDataReceiver.SetReceivableData(ReceivableDataBase data)
        {
            this.data = data as BattleEnergyDialogData;
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();
            // data.cards must hold at least one card, because the refresh reads index 0 at once.
            SetDisplayCard(data.cards);
        }
        
        // ①の魔法カードから②の表示順リストを作るメソッド
        private void SetDisplayCard(List<CardStatus> cards)
        {
            // Keeps a reference to the caller's list rather than a copy.
            this.cards = cards;
            cardIndex = 0;
            UpdateCardDetail();
            UpdateEnergyCount();
        }

        private void UpdateCardDetail()
        {
            // インスタンス作成
            if(cardDetail == null)
            {
                cardDetail = Instantiate(cardDetailPrefab, cardDetailWrapper);
            }
            var card = cards[cardIndex].GetMasterCard();
            // インスタンスに表示情報を突っ込む
            cardDetail.SetInformation(card);
        }

        private void UpdateEnergyCount()
        {
            // Shows the position counting from one; the third of five cards reads (3/5).
            energyCount.text = $"({cardIndex + 1}/{cards.Count})";
        }
    }    
}
