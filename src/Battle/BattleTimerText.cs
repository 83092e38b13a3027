/*
 * Shows the timer's remaining whole seconds on a TextMeshPro label during the final ten seconds,
 * and blanks the label otherwise.
 */
using TMPro;
using UnityEngine;

namespace Battle
{
    public class BattleTimerText : MonoBehaviour
    {
        [SerializeField]
        private BattleTimer timer;

        [SerializeField]
        private TextMeshPro timerText;

        private void Awake()
        {
            timerText.text = string.Empty;
        }

        private void Update()
        {
            if (timer.InCount && !(timer.RemainingTime <= 0f))
            {
                // Rounds up, so 10.2 seconds becomes 11 and shows nothing, while 9.4 shows 10.
                int secondsLeft = Mathf.CeilToInt(timer.RemainingTime);
                timerText.text = ((secondsLeft > 10) ? string.Empty : secondsLeft.ToString());
            }
            else
            {
                timerText.text = string.Empty;
            }
        }
    }
}
