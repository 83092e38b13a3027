/*
 * Shows a popup that describes a status icon. Open copies the given icon's position and sprite and
 * sets the text, then fades in over 0.2 seconds; Close fades out and deactivates the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class StatusDescription : MonoBehaviour
    {
        private const float FadeSeconds = 0.2f;

        [SerializeField]
        private CanvasGroup canvasGroup = default;

        [SerializeField]
        private Image statusIcon = default;

        [SerializeField]
        private Text description = default;

        public void Open(Image statusIcon, string description)
        {
            this.statusIcon.transform.position = statusIcon.transform.position;
            this.statusIcon.sprite = statusIcon.sprite;
            this.description.text = description;
            canvasGroup.DOKill();
            // Alpha restarts at 0, so every Open fades in fully, even when the popup is already
            // visible.
            canvasGroup.alpha = 0;

            canvasGroup.DOFade(1f, FadeSeconds)
                .OnStart(() => gameObject.SetActive(true));
        }

        public void Close()
        {
            canvasGroup.DOFade(0, FadeSeconds)
                .OnComplete(() => gameObject.SetActive(false));
        }
    }
}
