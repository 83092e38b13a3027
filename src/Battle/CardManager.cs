/*
 * Registers every battle card in a player list or an enemy list and lays out the cards in hand
 * along a fanned circular arc. Cards come from CreateCard, are registered with AddCard and found
 * by selectId; RemoveCard drops them from both lists. CardPosition gives hand index i the angle
 * StartAngle plus i steps, tweening player cards to position, tilt and scale, while enemy cards
 * snap their rotation and mirror the arc. In hands mode the player's hand uses a wider zoomed arc
 * instead. ActionUpdate and ActionReset copy placement state from PlayerData hands onto matching
 * cards and their selector highlights.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Battle
{
    public class CardManager : SingletonMonoBehaviour<CardManager>
    {
        /// <summary>
        /// The fan always has at least this many slots, so a short hand keeps the same spacing
        /// instead of spreading across the whole arc.
        /// </summary>
        private const int CardHandsMax = 5;

        /// <summary>
        /// Angles are in degrees measured from +X, with 90 straight up; the normal fan spans 18
        /// degrees.
        /// </summary>
        private const float StartAngle = 90f;

        private const float EndAngle = 108f;

        /// <summary>
        /// Radius and anchor constants come in pairs, picked by Configs.IS_IPHONEX in the
        /// properties below.
        /// </summary>
        private const float CardRadius_iPhoneX = 7f;

        private const float CardRadius_Other = 8f;

        private static readonly Vector3 PlayerHandPos_iPhoneX = new Vector3(2.1f, -4.4f, 0f);

        private static readonly Vector3 PlayerHandPos_Other = new Vector3(2.5f, -4.4f, 0f);

        private static readonly Vector3 EnemyHandPos_iPhoneX = new Vector3(-2.1f, 4.4f, 0f);

        private static readonly Vector3 EnemyHandPos_Other = new Vector3(-2.5f, 4.4f, 0f);

        private const float StartZoomAngle = 82f;

        private const float EndZoomAngle = 98f;

        private const float CardZoomRadius_iPhoneX = 13f;

        private const float CardZoomRadius_Other = 16f;

        private const float CardZoomScale = 0.6f;

        private const float CardZoomScale_iPhoneX = 0.55f;

        private static readonly Vector3 PlayerHandZoomPos = new Vector3(0f, -4.4f, 0f);

        [SerializeField]
        private InputController inputController;

        /// <summary>
        /// These lists hold cards in any location, not only the hand; the hand is found by
        /// filtering on locate.
        /// </summary>
        private readonly List<BattleCardItem> playerCard = new List<BattleCardItem>();

        private readonly List<BattleCardItem> enemyCard = new List<BattleCardItem>();

        private float CardRadius
        {
            get
            {
                return (!Configs.IS_IPHONEX) ? CardRadius_Other : CardRadius_iPhoneX;
            }
        }

        private float CardZoomRadius
        {
            get
            {
                return (!Configs.IS_IPHONEX) ? CardZoomRadius_Other : CardZoomRadius_iPhoneX;
            }
        }

        private Vector3 PlayerHandPos
        {
            get
            {
                return (!Configs.IS_IPHONEX) ? PlayerHandPos_Other : PlayerHandPos_iPhoneX;
            }
        }

        private Vector3 EnemyHandPos
        {
            get
            {
                return (!Configs.IS_IPHONEX) ? EnemyHandPos_Other : EnemyHandPos_iPhoneX;
            }
        }

        public void SetHandCardPosition()
        {
            BattleCardItem[] playerHandCards = GetPlayerHandCards();
            for (int i = 0; i < playerHandCards.Length; i++)
            {
                CardPosition(true, i, CardHandsMax, ref playerHandCards[i]);
                // Order values start at 1 and follow the hand index.
                playerHandCards[i].SetOrderInLayer(i + 1);
            }
            BattleCardItem[] enemyHandCards = GetEnemyHandCards();
            for (int j = 0; j < enemyHandCards.Length; j++)
            {
                CardPosition(false, j, CardHandsMax, ref enemyHandCards[j]);
                enemyHandCards[j].SetOrderInLayer(j + 1);
            }
        }

        public void CardPosition(bool self, int number, int cardMax, ref BattleCardItem card, float duration = 0.3f)
        {
            if (self && inputController.IsHandsMode)
            {
                CardPositionZoom(number, cardMax, ref card, duration);
                return;
            }
            // A larger cardMax raises the slot count, so the step shrinks and the fan stays within
            // 18 degrees. The minimum of five slots also keeps the divisor above zero.
            int fanSlots = (cardMax <= CardHandsMax) ? CardHandsMax : cardMax;
            // With five slots the step is 18 / 4 = 4.5 degrees, so card 2 sits at 99 degrees.
            float angleStep = (EndAngle - StartAngle) / (float)(fanSlots - 1);
            // At index 0 the offset is straight up (0, CardRadius).
            Vector3 arcOffset = new Vector3(Mathf.Cos((StartAngle + angleStep * (float)number) * Mathf.Deg2Rad) * CardRadius, Mathf.Sin((StartAngle + angleStep * (float)number) * Mathf.Deg2Rad) * CardRadius, 0f);
            Vector3 vector;
            if (self)
            {
                // Subtracting the radius puts card 0 exactly on PlayerHandPos. Card 2 with radius
                // 8 lands at PlayerHandPos + (-1.25, -0.10), to the left and slightly lower.
                vector = PlayerHandPos + arcOffset - new Vector3(0f, CardRadius, 0f);
                // A dragged card keeps its position and tilt but is still scaled, and its slot is
                // still recorded below.
                if (!card.isDrag)
                {
                    card.transform.DOLocalMove(vector, duration).SetEase(Ease.OutCubic);
                    card.transform.DOLocalRotate(new Vector3(0f, 0f, angleStep * (float)number), duration).SetEase(Ease.OutCubic);
                }
                card.transform.DOScale(0.5f, duration).SetEase(Ease.OutCubic);
            }
            else
            {
                // Enemy rotation is set at once: flipped about Y, then tilted by the slot angle
                // plus 180 degrees. The arc offset is subtracted to mirror the player fan, so card
                // 2 sits at EnemyHandPos + (1.25, 0.10).
                card.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);
                card.transform.rotation *= Quaternion.AngleAxis(angleStep * (float)number + 180f, Vector3.back);
                vector = EnemyHandPos - arcOffset + new Vector3(0f, CardRadius, 0f);
                card.transform.DOLocalMove(vector, duration).SetEase(Ease.OutCubic);
                card.transform.DOScale(0.5f, duration).SetEase(Ease.OutCubic);
            }
            card.SetHandPosition(vector);
        }

        private void CardPositionZoom(int number, int cardMax, ref BattleCardItem card, float duration = 0.3f)
        {
            // The zoomed fan spans 16 degrees, so five slots give a 4 degree step. Card 2 lands at
            // 90 degrees, exactly on PlayerHandZoomPos, and the -8 tilt offset makes it upright.
            int fanSlots = (cardMax <= CardHandsMax) ? CardHandsMax : cardMax;
            float angleStep = (EndZoomAngle - StartZoomAngle) / (float)(fanSlots - 1);
            Vector3 arcOffset = new Vector3(Mathf.Cos((StartZoomAngle + angleStep * (float)number) * Mathf.Deg2Rad) * CardZoomRadius, Mathf.Sin((StartZoomAngle + angleStep * (float)number) * Mathf.Deg2Rad) * CardZoomRadius, 0f);
            Vector3 vector = PlayerHandZoomPos + arcOffset - new Vector3(0f, CardZoomRadius, 0f);
            if (!card.isDrag)
            {
                card.transform.DOLocalMove(vector, duration).SetEase(Ease.OutCubic);
                card.transform.DOLocalRotate(new Vector3(0f, 0f, angleStep * (float)number - 8f), duration).SetEase(Ease.OutCubic);
            }
            // Zoomed cards scale to 0.6, against 0.5 in the normal fan.
            card.transform.DOScale(CardZoomScale, duration).SetEase(Ease.OutCubic);
            card.SetHandPosition(vector);
        }

        public void ResetCardSelect()
        {
            // Unselects selected player cards in every location, not only the hand.
            foreach (BattleCardItem item in from x in playerCard
                where x.isSelect
                select x)
            {
                item.UnSelect();
            }
        }

        public void PlayerCardsSerecterReset()
        {
            BattleCardItem[] playerHandCards = GetPlayerHandCards();
            for (int i = 0; i < playerHandCards.Length; i++)
            {
                playerHandCards[i].OffSelector();
            }
        }

        public void CardWaitToHand()
        {
            // Every waiting player card joins the hand before the layout is redone, so all of them
            // are placed in the new fan.
            foreach (BattleCardItem item in from x in playerCard
                where x.locate == CardLocate.Wait
                select x)
            {
                item.locate = CardLocate.Hand;
            }
            SetHandCardPosition();
        }

        public BattleCardItem CreateCard(long selectId, bool isSelf)
        {
            // The new card is not registered; AddCard must follow for GetCard and the hand queries
            // to find it.
            BattleCardItem obj = Object.Instantiate(BattleResources.Instance.CardPrefab, BattleManager.Instance.BattleField);
            obj.selectId = selectId;
            obj.isSelf = isSelf;
            return obj;
        }

        public BattleCardItem GetCard(long selectId)
        {
            // The player list is searched first, so if both sides share a selectId the player card
            // is returned. Returns null when neither side has it.
            return GetPlayerCard(selectId) ?? GetEnemyCard(selectId);
        }

        public BattleCardItem GetCard(long selectId, bool isSelf)
        {
            return (!isSelf) ? GetEnemyCard(selectId) : GetPlayerCard(selectId);
        }

        public void AddCard(BattleCardItem card, bool isSelf)
        {
            (isSelf ? playerCard : enemyCard).Add(card);
        }

        public void RemoveCard(BattleCardItem card)
        {
            // Removes the card from both lists, so the caller need not know its side; an
            // unregistered card is ignored.
            playerCard.Remove(card);
            enemyCard.Remove(card);
        }

        public int GetHandCardsCount(bool isSelf)
        {
            return (from x in isSelf ? playerCard : enemyCard
                where x.locate == CardLocate.Hand
                select x).Count();
        }

        public BattleCardItem GetPlayerCard(long selectId)
        {
            return playerCard.Find((BattleCardItem x) => x.selectId == selectId);
        }

        public BattleCardItem GetEnemyCard(long selectId)
        {
            return enemyCard.Find((BattleCardItem x) => x.selectId == selectId);
        }

        public BattleCardItem[] GetPlayerHandCards()
        {
            return (from x in playerCard
                where x.locate == CardLocate.Hand
                select x).ToArray();
        }

        public BattleCardItem[] GetEnemyHandCards()
        {
            return (from x in enemyCard
                where x.locate == CardLocate.Hand
                select x).ToArray();
        }

        /// <summary>
        /// Returns a new array with player cards first, then enemy cards.
        /// </summary>
        public BattleCardItem[] GetCards()
        {
            List<BattleCardItem> list = new List<BattleCardItem>();
            list.AddRange(playerCard);
            list.AddRange(enemyCard);
            return list.ToArray();
        }

        /// <summary>
        /// Only the player list is searched, and hand entries with no matching card are skipped.
        /// The selector turns on only during the caller's own turn and when the entry can be
        /// placed.
        /// </summary>
        public void ActionUpdate(PlayerData playerData, bool isSelfTurn)
        {
            for (int i = 0; i < playerData.hands.Count; i++)
            {
                BattleCardItem playerCard = GetPlayerCard(playerData.hands[i].selectId);
                if (!(playerCard == null))
                {
                    playerCard.isActionFlag = playerData.hands[i].CanPlace;
                    playerCard.SetStatus(playerData.hands[i].cost, playerData.hands[i].power);
                    if (isSelfTurn && playerCard.isActionFlag)
                    {
                        playerCard.OnSelector();
                    }
                    else
                    {
                        playerCard.OffSelector();
                    }
                }
            }
        }

        /// <summary>
        /// Switches off selectors for the hand entries that have cards, leaving their action flag
        /// untouched.
        /// </summary>
        public void OffCardSelector(PlayerData playerData)
        {
            for (int i = 0; i < playerData.hands.Count; i++)
            {
                BattleCardItem playerCard = GetPlayerCard(playerData.hands[i].selectId);
                if (!(playerCard == null))
                {
                    playerCard.OffSelector();
                }
            }
        }

        /// <summary>
        /// Works like ActionUpdate without updating cost and power, and every selector is switched
        /// off.
        /// </summary>
        public void ActionReset(PlayerData playerData)
        {
            for (int i = 0; i < playerData.hands.Count; i++)
            {
                BattleCardItem playerCard = GetPlayerCard(playerData.hands[i].selectId);
                if (!(playerCard == null))
                {
                    playerCard.isActionFlag = playerData.hands[i].CanPlace;
                    playerCard.OffSelector();
                }
            }
        }
    }
}
