/*
 * Plays a chain animation through Animator triggers. isLock tracks whether the chain is shown, so
 * a repeated Lock sends no trigger, and neither does Hide or Unlock while the card is unlocked.
 */
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// 召喚酔い描画
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class SummonSickLock : MonoBehaviour
    {
        private Animator chainEffect;
        private bool isLock;

        void Awake()
        {
            chainEffect = GetComponent<Animator>();
        }

        public void Hide()
        {
            if (!isLock) return;
            // Hide returns to IDLE without the UNLOCK animation, and like Unlock it fires only
            // when the chain is locked.
            chainEffect.SetTrigger("IDLE");
            isLock = false;
        }

        public void Lock()
        {
            if (isLock) return;
            chainEffect.SetTrigger("LOCK");
            isLock = true;
        }

        public void Unlock()
        {
            if (!isLock) return;
            chainEffect.SetTrigger("UNLOCK");
            isLock = false;
        }
    }
}
