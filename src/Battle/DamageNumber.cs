/*
 * Shows a damage amount as text at a world position and restarts its Animator's current state from
 * the beginning each time a value is set. Show and End only toggle the object.
 */
using TMPro;
using UnityEngine;

namespace Battle
{
    public class DamageNumber : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro _text;

        private Animator _animator;

        public void SetDamage(int amount, Vector3 pos)
        {
            _text.text = string.Empty + amount;
            base.gameObject.transform.position = pos;
            if (_animator == null)
            {
                _animator = base.gameObject.GetComponent<Animator>();
            }
            base.gameObject.SetActive(true);
            AnimatorStateInfo currentAnimatorStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
            // A normalized time of 0 replays the current state from its start, so repeated hits
            // animate afresh.
            _animator.Play(currentAnimatorStateInfo.fullPathHash, 0, 0f);
        }

        public void Show()
        {
            base.gameObject.SetActive(true);
        }

        public void End()
        {
            base.gameObject.SetActive(false);
        }
    }
}
