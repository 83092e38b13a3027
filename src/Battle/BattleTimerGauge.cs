/*
 * Mirrors the timer on an Image fill each frame as RemainingTime divided by TimeLimit, so 15 of 60
 * seconds fills 0.25. The fill is emptied when either value is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BattleTimerGauge : MonoBehaviour
    {
        [SerializeField]
        private BattleTimer timer;

        [SerializeField]
        private Image gauge;

        private void Awake()
        {
            gauge.fillAmount = 0f;
        }

        private void Update()
        {
            if (!(timer.RemainingTime <= 0f) && !(timer.TimeLimit <= 0f))
            {
                gauge.fillAmount = timer.RemainingTime / timer.TimeLimit;
            }
            else
            {
                gauge.fillAmount = 0f;
            }
        }
    }
}
