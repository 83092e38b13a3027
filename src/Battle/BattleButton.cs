/*
 * Gates a serialized UnityEvent behind a serialized flag: OnClick, called from outside, fires the
 * event only while the flag is on, and the Interactable property reads and writes that same flag.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Battle
{
    /// <summary>
    /// バトル画面のボタン。uGUI ではなく InputController のタップ判定（2D コライダー）から OnClick が呼ばれる。
    /// </summary>
    public class BattleButton : MonoBehaviour
    {
        [SerializeField] private bool interactable = true;
        [SerializeField] private UnityEvent onClick = new UnityEvent();

        public bool Interactable
        {
            get { return interactable; }
            set { interactable = value; }
        }

        public void OnClick()
        {
            if (!interactable)
            {
                return;
            }
            onClick.Invoke();
        }
    }
}
