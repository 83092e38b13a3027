/*
 * Turns the state of the primary mouse button into UniRx streams of press, hold, drag start, drag,
 * release, click, drop and long press events. Each event carries an InputInfo snapshot of the
 * point and the object under it. InputInfo and the MovingInfo, MovedInfo and ClickInfo pairs are
 * read-only holders with shared Default instances built from a zero point and an empty selection.
 * ObservableInput runs each gesture as a per-frame state machine in Update, where isDone ends a
 * gesture early so that no further events fire until the next press.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Battle.Input {
    public class InputInfo {
        public readonly Vector3 point;
        public readonly SelectedObject selected;

        public InputInfo(Vector3 screenPoint, IEnumerable<GameObject> selectedObjects) {
            point = screenPoint;
            selected = new SelectedObject(selectedObjects);
        }

        /// <summary>
        /// Default has a zero point and SelectedObject.Default as its selection, whose Button, Card
        /// and Field are all null.
        /// </summary>
        private InputInfo() {
            point = Vector3.zero;
            selected = SelectedObject.Default;
        }
        public static readonly InputInfo Default = new InputInfo();
    }
    public class MovingInfo {
        public readonly InputInfo down;
        public readonly InputInfo hold;

        public MovingInfo(InputInfo down, InputInfo hold) {
            this.down = down;
            this.hold = hold;
        }

        private MovingInfo() {
            down = InputInfo.Default;
            hold = InputInfo.Default;
        }
        public static readonly MovingInfo Default = new MovingInfo();
    }

    public class MovedInfo {
        public readonly InputInfo down;
        public readonly InputInfo up;

        public MovedInfo(InputInfo down, InputInfo up) {
            this.down = down;
            this.up = up;
        }

        private MovedInfo() {
            down = InputInfo.Default;
            up = InputInfo.Default;
        }
        public static readonly MovedInfo Default = new MovedInfo();
    }

    public class ClickInfo {
        public readonly InputInfo click;

        public ClickInfo(InputInfo down) {
            click = down;
        }

        private ClickInfo() {
            click = InputInfo.Default;
        }
        public static readonly ClickInfo Default = new ClickInfo();
    }

    public class ObservableInput : MonoBehaviour {
        private readonly Subject<InputInfo> downSubject = new Subject<InputInfo>();
        private readonly Subject<InputInfo> holdDownSubject = new Subject<InputInfo>();
        private readonly Subject<InputInfo> dragStartSubject = new Subject<InputInfo>();
        private readonly Subject<InputInfo> dragSubject = new Subject<InputInfo>();
        private readonly Subject<InputInfo> upSubject = new Subject<InputInfo>();
        private readonly Subject<InputInfo> clickSubject = new Subject<InputInfo>();
        private readonly Subject<InputInfo> dropSubject = new Subject<InputInfo>();
        private readonly Subject<InputInfo> longPressSubject = new Subject<InputInfo>();

        /// <summary>
        /// The screen distance a held point must move from the press point before the gesture
        /// counts as a drag, and the hold time in seconds before it counts as a long press.
        /// </summary>
        private const float DragDead = 20;
        private const float LongPressSeconds = 0.5f;

        [SerializeField]
        private InputInfoFactory inputInfoFactory;

        private bool isDone;
        private bool isMoving;
        private float longPressTimer;
        private Vector3 downPoint;

        public UniRx.IObservable<InputInfo> OnDown => this.downSubject;
        public UniRx.IObservable<InputInfo> OnHoldDown => this.holdDownSubject;
        public UniRx.IObservable<InputInfo> OnDragStart => this.dragStartSubject;
        public UniRx.IObservable<InputInfo> OnDrag => this.dragSubject;
        public UniRx.IObservable<InputInfo> OnUp => this.upSubject;
        public UniRx.IObservable<InputInfo> OnClick => this.clickSubject;
        public UniRx.IObservable<InputInfo> OnDrop => this.dropSubject;
        public UniRx.IObservable<InputInfo> OnLongPress => this.longPressSubject;

        private void Update() {
            // A new press resets all gesture state. Because of the if/else chain, no hold
            // processing happens on the press frame.
            if (UnityEngine.Input.GetMouseButtonDown(0)) {
                var downInfo = inputInfoFactory.Create();

                isDone = false;
                isMoving = false;
                longPressTimer = 0;
                downPoint = downInfo.point;
                this.downSubject.OnNext(downInfo);
            } else if (UnityEngine.Input.GetMouseButton(0) && !isDone) {
                var holdInfo = inputInfoFactory.Create();

                if (!isMoving) {
                    // Drag detection latches: once the point has moved more than 20 units it stays
                    // a drag even if it comes back. Because isMoving is already true below, the
                    // frame that emits drag start also emits a drag with the same info.
                    isMoving = (holdInfo.point - downPoint).magnitude > DragDead;

                    if (isMoving) {
                        this.dragStartSubject.OnNext(holdInfo);
                    }
                }

                if (!isMoving) {
                    this.holdDownSubject.OnNext(holdInfo);

                    // Long-press time accumulates only while not dragging. After 0.5 s of hold
                    // frames it fires once and sets isDone, which suppresses any further hold, up,
                    // click and drop events for this press.
                    longPressTimer += Time.deltaTime;
                    if (longPressTimer >= LongPressSeconds) {
                        this.longPressSubject.OnNext(holdInfo);
                        isDone = true;
                    }
                } else {
                    this.dragSubject.OnNext(holdInfo);
                }
            } else if (UnityEngine.Input.GetMouseButtonUp(0) && !isDone) {
                var upInfo = inputInfoFactory.Create();

                // Up always fires first, followed by exactly one of click (no drag) or drop (after
                // a drag).
                this.upSubject.OnNext(upInfo);
                if (!isMoving) {
                    this.clickSubject.OnNext(upInfo);
                    isDone = true;
                } else {
                    this.dropSubject.OnNext(upInfo);
                    isDone = true;
                }
            }
        }
    }
}
