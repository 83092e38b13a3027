/*
 * Shows this panel while the input controller is in selection mode and hides it otherwise. Start
 * applies the current mode at once with a zero-length fade, then watches SelectionMode every frame
 * until this component is destroyed, fading over 0.5 seconds on each change.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    [RequireComponent(typeof(CanvasGroup))]
    public class SelectionModeInfo : MonoBehaviour
    {
        [SerializeField]
        private InputController input = default;
        private CanvasGroup canvasGroup = default;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void Start()
        {
            OnChangeSelectionMode(input.SelectionMode, 0);
            input.ObserveEveryValueChanged(x => x.SelectionMode)
                .TakeUntilDestroy(this)
                .Subscribe(OnChangeSelectionMode);
        }

        private void OnChangeSelectionMode(bool value, float fadeSeconds)
        {
            // Killing running tweens first stops an unfinished fade-out from deactivating the
            // panel after a fade-in has begun.
            canvasGroup.DOKill();
            if (value)
            {
                canvasGroup.DOFade(1f, fadeSeconds)
                    .OnStart(() => gameObject.SetActive(true));
            }
            else
            {
                canvasGroup.DOFade(0, fadeSeconds)
                    .OnComplete(() => gameObject.SetActive(false));
            }
        }

        private void OnChangeSelectionMode(bool value)
        {
            OnChangeSelectionMode(value, 0.5f);
        }
    }
}
