/*
 * Slides a navigator panel in from the left when a voice line plays, holds it on screen, then
 * slides it back out. Start fixes the shown and hidden positions, and Show restarts the single
 * ShowCoroutine. isDisplayed and animationTimer carry progress across restarts, so a repeat call
 * while shown extends the hold instead of replaying the slide-in.
 */
using System.Collections;
using Assets;
using DG.Tweening;
using UnityEngine;

namespace Battle
{
    public class BattleNavi : MonoBehaviour
    {
        private const float MoveSeconds = 0.2f;
        private const float DisplaySeconds = 2.0f;
        private Vector3 showPosition;
        private Vector3 hidePosition;
        private Coroutine showCoroutine;
        private bool isDisplayed = false;
        /// <summary>
        /// Seconds elapsed in the current phase. Show does not reset it when it stops the
        /// coroutine, so the next run resumes from this value.
        /// </summary>
        private float animationTimer = 0.0f;

        void Start()
        {
            showPosition = transform.localPosition;
            // The hidden spot is 5 units toward negative x from wherever the object sits in the
            // scene at start.
            hidePosition = showPosition - new Vector3(5.0f, 0.0f, 0.0f);
            transform.localPosition = hidePosition;
        }

        public void PlayNaviVoice(string voice)
        {
            Debug.Log("NaviVoice:" + voice);
            Show();
            CRISoundPlayer.Instance.PlayNavi(voice);
        }

        /// <summary>
        /// Plays the action's cue only when the acting user is this client's own user, then yields
        /// one frame.
        /// </summary>
        public IEnumerator PlayNaviVoice(BattleAction action)
        {
            if (BattleManager.Instance.IsUserSelf(action.userId))
            {
                PlayNaviVoice(action.cueName);
            }
            yield return null;
        }

        public void Show()
        {
            if (showCoroutine != null)
            {
                StopCoroutine(showCoroutine);
                showCoroutine = null;
            }
            showCoroutine = StartCoroutine(ShowCoroutine());
        }

        IEnumerator ShowCoroutine()
        {
            // Stops any running move tween so two slides never drive the position at once.
            transform.DOKill();
            if (!isDisplayed)
            {
                // A slide-in cut off by Show keeps its elapsed time: stopped at 0.15 s, the next
                // slide-in tween lasts 0.05 s.
                transform.DOLocalMove(showPosition, MoveSeconds - animationTimer).SetEase(Ease.InOutQuad);
                while (MoveSeconds > animationTimer)
                {
                    yield return null;
                    animationTimer += Time.deltaTime;
                }
                animationTimer = 0.0f;
            }
            else
            {
                // Already on screen, so only the 2 s hold restarts from zero.
                animationTimer = 0.0f;
            }

            isDisplayed = true;
            while (DisplaySeconds > animationTimer)
            {
                yield return null;
                animationTimer += Time.deltaTime;
            }
            isDisplayed = false;
            animationTimer = 0.0f;

            transform.DOLocalMove(hidePosition, MoveSeconds - animationTimer).SetEase(Ease.InOutQuad);
            while (MoveSeconds > animationTimer)
            {
                yield return null;
                animationTimer += Time.deltaTime;
            }
            animationTimer = 0.0f;
        }

    }
}
