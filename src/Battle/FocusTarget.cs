/*
 * Animates a focus effect with DOTween: a fade sprite fades to alpha 0.7 while the focus transform
 * shrinks to 0.7 scale and moves over a chosen object, and a reset animation undoes this. The
 * object's position is mapped from its own camera into the focus camera's world space.
 */
using DG.Tweening;
using UnityEngine;

namespace Battle {
    public class FocusTarget : MonoBehaviour {
        [SerializeField]
        private Camera targetCamera;

        [SerializeField]
        private GameObject targetObject;

        [SerializeField]
        private bool setTarget;

        [SerializeField]
        private bool resetTarget;

        public const float TargetSeconds = 0.5f;
        private const float TargetAlpha = 0.7f;
        private const float TargetScale = 0.7f;
        public const float ResetTargetSeconds = 0.5f;

        [SerializeField]
        private Camera focusCamera;

        [SerializeField]
        private SpriteRenderer fade;

        [SerializeField]
        private Transform focus;

        private readonly Vector3 defaultPosition = Vector3.zero;
        private readonly Vector3 defaultScale = Vector3.one;

        /// <summary>
        /// Inspector toggles: ticking setTarget or resetTarget at runtime runs the matching
        /// animation once and clears the toggle on the same frame.
        /// </summary>
        private void Update() {
            if (setTarget) {
                setTarget = false;
                SetTarget(targetCamera, targetObject);
            }

            if (resetTarget) {
                resetTarget = false;
                ResetTarget();
            }
        }

        public void SetTarget(Vector3 targetPosition) {
            var targetSequence = GetTargetSequence(targetPosition);
            targetSequence.Play();
        }

        public void SetTarget(Camera targetCamera, GameObject targetObject) {
            var targetPosition = GetTargetPosition(targetCamera, targetObject);

            SetTarget(targetPosition);
        }

        public void ResetTarget() {
            var targetSequence = GetResetTargetSequence();

            targetSequence.Play();
        }

        private void Awake() {
            Initialize();
        }

        /// <summary>
        /// Runs on Awake and from the context menu. It makes the fade fully transparent and puts
        /// the focus back at the origin with unit scale.
        /// </summary>
        [ContextMenu("Initialize")]
        private void Initialize() {
            fade.color = Color.clear;
            focus.position = defaultPosition;
            focus.localScale = defaultScale;
        }

        public Vector3 GetTargetPosition(Camera targetCamera, GameObject targetObject) {
            var screenPoint = RectTransformUtility.WorldToScreenPoint(targetCamera, targetObject.transform.position);
            // ScreenToWorldPoint reads z as the distance from the camera. Using the negated camera
            // z places the point on the world z = 0 plane for a camera looking along +z.
            var focusPoint = new Vector3(screenPoint.x, screenPoint.y, -focusCamera.transform.position.z);

            return focusCamera.ScreenToWorldPoint(focusPoint);
        }

        private Sequence GetTargetSequence(Vector3 position) {
            return DOTween.Sequence()
                .Join(fade.DOFade(TargetAlpha, TargetSeconds))
                .Join(focus.DOScale(TargetScale, TargetSeconds))
                .Join(focus.DOMove(position, TargetSeconds));
        }

        /// <summary>
        /// Fade and scale run together over 0.5 s. The move is appended with zero duration, so the
        /// focus jumps back to the origin only after they finish.
        /// </summary>
        private Sequence GetResetTargetSequence() {
            return DOTween.Sequence()
                .Join(fade.DOFade(0f, ResetTargetSeconds))
                .Join(focus.DOScale(defaultScale, ResetTargetSeconds))
                .Append(focus.DOMove(defaultPosition, 0f));
        }
    }
}
