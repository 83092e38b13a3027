/*
 * Shows either the player's or the enemy's turn-end visual. Every frame it also picks the label
 * sprite: "connecting" while an API call is in progress, "wait" when input is blocked, and "turn
 * end" otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// ターンエンドボタン
    /// </summary>
    public class TurnEndButton : MonoBehaviour
    {
        [SerializeField] private BattleApiProvider api;
        [SerializeField] private InputController input;
        [SerializeField] private GameObject playerTurnEnd;
        [SerializeField] private GameObject enemyTurnEnd;
        [SerializeField] private Image textImage;
        [SerializeField] private Sprite turnEndTextSprite;
        [SerializeField] private Sprite waitTextSprite;
        [SerializeField] private Sprite connectingTextSprite;

        public void Set(bool isSelfTurn)
        {
            // Exactly one of the two visuals is active after each call.
            playerTurnEnd.SetActive(isSelfTurn);
            enemyTurnEnd.SetActive(!isSelfTurn);
        }

        void Update()
        {
            // The connecting check comes first, so the connecting label wins even when input is
            // also blocked.
            if (api.Connecting)
            {
                textImage.sprite = connectingTextSprite;
            }
            else if (!input.CanOperate)
            {
                textImage.sprite = waitTextSprite;
            }
            else
            {
                textImage.sprite = turnEndTextSprite;
            }
        }
    }
}
