/*
 * Detects a quick horizontal swipe with the primary mouse button and raises OnPrev for a rightward
 * flick or OnNext for a leftward one.
 */
using UnityEngine;

namespace Battle {
    public class Flick : MonoBehaviour {
        private Vector3 touchStartPos;
        private Vector3 touchEndPos;
        /// <summary>
        /// The time from press to release, measured with Time.time, must be under this many seconds
        /// for the gesture to count; slower drags are ignored.
        /// </summary>
        private const float FLICK_TIMEOUT = 0.5f;
        private float startTime;
        private string direction;
        public System.Action OnNext;
        public System.Action OnPrev;

        void Start() {
        }

        void Update() {
            if (UnityEngine.Input.GetMouseButtonDown(0)) {
                touchStartPos = new Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, UnityEngine.Input.mousePosition.z);
                startTime = Time.time;
            }

            if (UnityEngine.Input.GetMouseButtonUp(0)) {
                touchEndPos = new Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, UnityEngine.Input.mousePosition.z);
                if (Time.time - startTime < FLICK_TIMEOUT) {
                    // Only "right" and "left" trigger callbacks. "up", "down", "touch" and the
                    // empty result do nothing.
                    switch (this.GetDirection()) {
                        case "right":
                            OnPrev?.Invoke();
                            break;
                        case "left":
                            OnNext?.Invoke();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Classifies the movement by its dominant axis, which must move more than 30 units. From
        /// (100,200) to (160,210), x = 60 and y = 10, giving "right". Equal absolute deltas,
        /// including no movement, give "touch", and a dominant axis that moved 30 or less gives an
        /// empty string.
        /// </summary>
        string GetDirection() {
            var x = touchEndPos.x - touchStartPos.x;
            var y = touchEndPos.y - touchStartPos.y;
            var direction = string.Empty;
            if (Mathf.Abs(y) < Mathf.Abs(x)) {
                if (30 < x) {
                    direction = "right";
                } else if (-30 > x) {
                    direction = "left";
                }
            } else if (Mathf.Abs(x) < Mathf.Abs(y)) {
                if (30 < y) {
                    direction = "up";
                } else if (-30 > y) {
                    direction = "down";
                }
            } else {
                direction = "touch";
            }
            return direction;
        }
    }
}
