/*
 * Shows a lock or unlock icon for a card in a lane. When Toggle is used, it sends a lock command
 * for that card's field ID. Hide, Lock and Unlock only set the sprite, the collider and Status.
 * Toggle sends the command but changes none of them itself.
 */
using Battle.Input;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// カード状態表示UI
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class UserTriggerLock : MonoBehaviour
    {
        public enum LockStatus
        {
            Hide,
            Lock,
            UnLock,
        }

        [SerializeField] private InputCommand inputCommand;
        [SerializeField] private Sprite lockSprite;
        [SerializeField] private Sprite unlockSprite;

        private SpriteRenderer spriteRenderer;
        /// <summary>
        /// The new modifier hides the inherited Component.collider. The collider is optional and is
        /// null-checked wherever it is used.
        /// </summary>
        private new Collider collider;

        public LockStatus Status { get; private set; }
        private int fieldId;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            collider = GetComponent<Collider>();
            // The icon starts hidden, so nothing is drawn or clickable before the first Lock or
            // Unlock.
            Hide();
        }

        // レーンに置かれているカードのフィールドIDを設定する．
        public void Initialize(int fieldId)
        {
            // Until this runs, fieldId stays 0, and Toggle would send 0.
            this.fieldId = fieldId;
        }

        // 何も描画しない
        public void Hide()
        {
            spriteRenderer.sprite = null;
            if (collider != null)
            {
                collider.enabled = false;
            }
            Status = LockStatus.Hide;
        }

        // 鍵を描画する
        public void Lock()
        {
            spriteRenderer.sprite = lockSprite;
            if (collider != null)
            {
                collider.enabled = true;
            }
            Status = LockStatus.Lock;
        }

        // 鍵解除を描画する
        public void Unlock()
        {
            spriteRenderer.sprite = unlockSprite;
            if (collider != null)
            {
                collider.enabled = true;
            }
            Status = LockStatus.UnLock;

        }

        public void Toggle()
        {
            // 発動権が無いときはサーバーと通信しない
            if (Status == LockStatus.Hide || !SingletonMonoBehaviour<BattleManager>.Instance.IsSelfTurn) return;
            // Toggle sends a command only when the icon is showing and it is the player's own
            // turn.
            inputCommand.SendLockCommand(fieldId);
        }
    }
}
