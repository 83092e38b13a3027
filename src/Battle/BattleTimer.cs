/*
 * Counts a turn's time down each frame and, on reaching zero, reports a player or enemy timeout to
 * BattleManager according to the side passed to Fire. Fire restarts the count from TimeLimit and
 * Stop pauses it. TurnBackTime stops the count and tweens RemainingTime back up to TimeLimit over
 * half a second without resuming. A new TimeLimit takes effect at the next Fire.
 */
using DG.Tweening;
using UnityEngine;

namespace Battle
{
    public class BattleTimer : MonoBehaviour
    {
        private const float TurnBackTimeTweenSeconds = 0.5f;

        public bool InCount { get; private set; }

        public bool IsSelfTurn { get; private set; }

        public float TimeLimit { get; private set; }

        public float RemainingTime { get; private set; }

        [SerializeField]
        private InputController inputController;

        [SerializeField]
        private float defaultTimeLimit;

        private Sequence turnBackTimeSequence;

        public void SetTimeLimit(float value)
        {
            TimeLimit = value;
        }

        public void SetTimeLimit()
        {
            SetTimeLimit(defaultTimeLimit);
        }

        public void Fire(bool isSelfTurn)
        {
            // Kills any running refill tween so it cannot overwrite the fresh RemainingTime.
            StopTurnBackTimeSequence();
            InCount = true;
            IsSelfTurn = isSelfTurn;
            RemainingTime = TimeLimit;
        }

        public void Stop()
        {
            StopTurnBackTimeSequence();
            InCount = false;
        }

        public void TurnBackTime()
        {
            Stop();
            turnBackTimeSequence = DOTween.Sequence().Append(DOTween.To(() => RemainingTime, delegate(float value)
            {
                RemainingTime = value;
            }, TimeLimit, TurnBackTimeTweenSeconds));
            turnBackTimeSequence.Play();
        }

        private void Awake()
        {
            InCount = false;
            TimeLimit = defaultTimeLimit;
        }

        private void Update()
        {
            // A TimeLimit of zero or less leaves InCount set but never counts down or times out.
            if (InCount && !(TimeLimit <= 0f))
            {
                RemainingTime -= Time.deltaTime;
                if (RemainingTime <= 0f)
                {
                    RemainingTime = 0f;
                    // InCount is cleared before the callback, so the timeout fires only once per
                    // Fire.
                    InCount = false;
                    if (IsSelfTurn)
                    {
                        BattleManager.Instance.OnPlayerTimeout();
                    }
                    else
                    {
                        BattleManager.Instance.OnEnemyTimeout();
                    }
                }
            }
        }

        private void StopTurnBackTimeSequence()
        {
            if (turnBackTimeSequence != null)
            {
                turnBackTimeSequence.Kill();
            }
        }
    }
}
