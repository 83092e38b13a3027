/*
 * Turns battle taps, long presses and drags into place, attack, trigger, target-select and
 * turn-end commands. Start subscribes to the input streams, filtered by CanInput; drags also need
 * CanOperate, no selection mode and no tutorial. OnClick first runs SelectedFilter, which strips
 * out whatever the guidance properties forbid, and then dispatches on what is left. Tap selection
 * lives in selectedCard and selectedField, and drag state lives in dragCard and dragField.
 * Commands go through inputCommand only after its static CanPlace, CanAttack or CanTrigger check
 * passes.
 */
using System.Linq;
using Assets;
using Battle.Input;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle
{
    public class InputController : MonoBehaviour
    {
        [SerializeField]
        private ObservableInput input;
        [SerializeField]
        private BattleLogController battleLogController;
        [SerializeField]
        private InputCommand inputCommand;
        [SerializeField]
        private BattleDialog battleDialog;
        [SerializeField]
        private Effect effect;
        [SerializeField]
        private BattleApiProvider api;
        [SerializeField]
        private ObjectsActiveChecker dialogActiveChecker;
        [SerializeField]
        private ObjectsActiveChecker pageActiveChecker;

        /// <summary>
        /// Screen-space gap between the dragged card and the touch point, taken at drag start and
        /// added back in OnDrag so the card keeps the spot where it was grabbed instead of snapping
        /// its centre under the finger.
        /// </summary>
        private Vector3 cardOffset;

        /// <summary>
        /// Set by a valid StartSelectMode and cleared by Select or TurnEnd. While it is set, taps
        /// on cards marked isSelect send a select command and drags are filtered out.
        /// </summary>
        public bool SelectionMode { get; private set; }
        /// <summary>
        /// Changed only through SetHandSelectionMode, which relays out the hand on every real
        /// change.
        /// </summary>
        public bool IsHandsMode { get; private set; }

        /// <summary>
        /// Kept so Select can send its command, args and selectId; Select clears it afterwards.
        /// </summary>
        private SelectionData selectionData;
        private BattleCardItem selectedCard;
        private FieldController selectedField;

        /// <summary>
        /// Only the player's own cards and fields are kept here; the drag handlers check dragCard
        /// first and fall back to dragField only when no card is held.
        /// </summary>
        private BattleCardItem dragCard;
        private FieldController dragField;

        private bool inputLock;

        /// <summary>
        /// All four conditions must hold, so InputLock, a pending API connection, or any open
        /// dialog or page blocks clicks and long presses as well as drags.
        /// </summary>
        public bool CanInput => !inputLock && !api.Connecting && !dialogActiveChecker.IsActive && !pageActiveChecker.IsActive;

        /// <summary>
        /// Adds the own-turn and no-log-playback conditions on top of CanInput; a tap that gets
        /// past the turn-independent branches in OnClick is then stopped here.
        /// </summary>
        public bool CanOperate => CanInput &&
                                  SingletonMonoBehaviour<BattleManager>.Instance.IsSelfTurn &&
                                  !battleLogController.IsPlaying;

        /// <summary>
        /// Always true, so every empty tap asks the battle log to skip its draw.
        /// </summary>
        public bool CanDrawSkip => true;
        /// <summary>
        /// False in a tutorial battle, so an empty tap there keeps the current selection.
        /// </summary>
        public bool CanDeselect => !SingletonMonoBehaviour<BattleManager>.Instance.IsTutorialBattle;

        /// <summary>
        /// While non-null, SelectedFilter limits the first pick to this card, either in hand or as
        /// a field occupant, and SecondSelectable limits the target field. TurnEnd clears both.
        /// </summary>
        public BattleCardItem FirstSelectable { get; set; }
        public FieldController SecondSelectable { get; set; }
        /// <summary>
        /// When true, only the button named "btn_turnend" survives SelectedFilter; all cards and
        /// fields are stripped.
        /// </summary>
        public bool TurnEndOnlySelectable { get; set; }

        /// <summary>
        /// 入力を受け付けないようにする
        /// </summary>
        public void InputLock()
        {
            // The stream filters read CanInput on every event, so the lock takes effect from the
            // next input.
            inputLock = true;
        }

        /// <summary>
        /// 入力を受け付けるようにする
        /// </summary>
        public void InputUnlock()
        {
            inputLock = false;
        }

        /// <summary>
        /// 選択モードを開始する
        /// </summary>
        /// <param name="selectionData">選択モードのタグ情報</param>
        public void StartSelectMode(SelectionData selectionData)
        {
            // Invalid data leaves SelectionMode and the current selection untouched.
            if (!selectionData.Validate())
            {
                return;
            }

            Debug.Log("StartSelectMode");

            SelectionMode = true;
            this.selectionData = selectionData;
            // Clears any placement or attack selection so it can't carry over into target picking.
            Deselect();


            // Candidates are IDs resolved through CardManager, and unknown IDs give null and are
            // dropped. The query is lazy and only runs in the later loop, after every card has
            // been reset.
            var cards = selectionData.candidates.Select(x => SingletonMonoBehaviour<CardManager>.Instance.GetCard(x)).Where(x => x != null);
            foreach (BattleCardItem item in SingletonMonoBehaviour<CardManager>.Instance.GetCards())
            {
                item.isSelect = false;
                item.OffSelector();
            }
            foreach (BattleCardItem card in cards)
            {
                card.isSelect = true;
                card.OnSelector();
                // A candidate on a field also marks that field, because OnClick treats a tap on an
                // occupied field as a tap on its card.
                FieldController field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(card);
                if (field != null)
                {
                    field.isSelect = true;
                    field.OnSelector();
                }
            }
        }

        /// <summary>
        /// ターンエンドを選択したときに呼ぶ
        /// </summary>
        public void OnTurnEnd()
        {
            // CanOperate already contains CanInput, so the operative check is CanOperate.
            if (!CanInput || !CanOperate)
            {
                return;
            }
            TurnEnd();
            Deselect();
        }

        /// <summary>
        /// 持ち時間が0になった
        /// </summary>
        public void OnPlayerTimeout()
        {
            // Unlike OnTurnEnd there is no CanInput or CanOperate check, so the turn ends even
            // while input is locked or a dialog is open.
            TurnEnd();
            Deselect();
        }

        /// <summary>
        /// The filters are evaluated per event, so each input is judged against the state at that
        /// moment. Clicks and long presses need only CanInput, because OnClick applies the turn
        /// check itself after its button and energy branches.
        /// </summary>
        private void Start()
        {
            // 入力の監視
            input.OnClick.Where(_ => CanInput).Subscribe(OnClick);
            input.OnLongPress.Where(_ => CanInput).Subscribe(OnLongPress);
            input.OnDragStart.Where(_ => CanInput && CanOperate && !SelectionMode && !SingletonMonoBehaviour<BattleManager>.Instance.IsTutorialBattle).Subscribe(OnDragStart);
            input.OnDrag.Where(_ => CanInput && CanOperate && !SelectionMode && !SingletonMonoBehaviour<BattleManager>.Instance.IsTutorialBattle).Subscribe(OnDrag);
            input.OnDrop.Where(_ => CanInput && CanOperate && !SelectionMode && !SingletonMonoBehaviour<BattleManager>.Instance.IsTutorialBattle).Subscribe(OnDrop);
        }

        private bool debugGUI;

        /// <summary>
        /// Runs only in debug builds. It shows a toggle button and, when open, a panel with the
        /// selected card and field IDs and every term behind CanInput and CanOperate.
        /// </summary>
        private void OnGUI()
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }

            // Scales fixed GUI coordinates from a 512 by 908.8 layout to the screen; on a
            // 1024-wide screen the x scale is 2, so x=50 draws at 100.
            Vector3 scale = new Vector3(Screen.width / 512f, Screen.height / 908.8f, 1f);
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);

            // we have to change the color of GUI cause there's no realtime font scaling
            Color color = GUI.color;
            // The original colour is saved above and restored at the end of the method.
            GUI.color = Color.white;

            // color labels
            string ok = "<color=lime>OK</color>";
            string ng = "<color=red>NG</color>";

            // open debug
            if (GUI.Button(new Rect(50, 20, 200, 20), (debugGUI ? "close" : "open") + " input debug GUI"))
            {
                debugGUI = !debugGUI;
            }

            // if not, return
            if (!debugGUI)
            {
                return;
            }

            // background image
            for (int i = 0; i < 2; ++i)
            {
                GUI.Box(new Rect(45, 45, 270, 250), GUIContent.none);
            }

            // rect
            Rect rect = new Rect(50, 50, 260, 20);

            // show selected object id
            GUI.Label(rect, "Selected card\t\t" + (selectedCard != null ? selectedCard.selectId.ToString() : "none"));
            rect.y += 20;
            GUI.Label(rect, "Selected field\t\t" + (selectedField != null ? selectedField.fieldNumber.ToString() : "none"));
            rect.y += 20;
            rect.y += 20;

            // shows only main bool & conditions
            GUI.Label(rect, "CanInput\t\t\t" + (CanInput ? ok : ng));
            rect.y += 20;
            // Each sub-row shows a negated term, so OK means that term is not blocking.
            GUI.Label(rect, "\tInputLock\t\t" + (!inputLock ? ok : ng));
            rect.y += 20;
            GUI.Label(rect, "\tConnecting\t" + (!api.Connecting ? ok : ng));
            rect.y += 20;
            GUI.Label(rect, "\tDialogUI\t\t" + (!dialogActiveChecker.IsActive ? ok : ng));
            rect.y += 20;
            GUI.Label(rect, "\tPageUI\t\t" + (!pageActiveChecker.IsActive ? ok : ng));
            rect.y += 20;
            rect.y += 20;
            GUI.Label(rect, "CanOperate\t\t" + (CanOperate ? ok : ng));
            rect.y += 20;
            GUI.Label(rect, "\tSelfTurn\t\t" + (SingletonMonoBehaviour<BattleManager>.Instance.IsSelfTurn ? ok : ng));
            rect.y += 20;
            GUI.Label(rect, "\tLogPlaying\t" + (!battleLogController.IsPlaying ? ok : ng));
            rect.y += 20;

            GUI.color = color;
        }

        /// <summary>
        /// 何も選択されていない状態に戻す
        /// </summary>
        private void Deselect()
        {
            // A card or field that is currently being dragged keeps its visual state; only the
            // reference is dropped here. OnDrop turns a dragged field off itself.
            if (selectedCard != null)
            {
                if (selectedCard != dragCard)
                {
                    selectedCard.UnSelect();
                }
                selectedCard = null;
            }

            if (selectedField != null)
            {
                if (selectedField != dragField)
                {
                    selectedField.OffSelect();
                }
                selectedField = null;
            }

            SingletonMonoBehaviour<BattleManager>.Instance.FieldSelector.Reset();
        }

        /// <summary>
        /// 持ち札が選択されている状態にする
        /// </summary>
        private void SetHandSelectionMode(bool value)
        {
            // 入力と状態が異なっている場合
            if (value ^ IsHandsMode)
            {
                // XOR is true only when the requested value differs from the current one. For
                // example, value true with IsHandsMode false flips it to true and relays out the
                // hand, while true with true does nothing.
                IsHandsMode = !IsHandsMode;
                SingletonMonoBehaviour<CardManager>.Instance.SetHandCardPosition();
            }
        }

        /// <summary>
        /// Clears the tap selection and the field selector, then sets hand mode. The card reference
        /// is dropped without calling UnSelect, while the field is turned off with OffSelect.
        /// </summary>
        public void DeselectAndSetHandSelectionMode(bool value)
        {
            if (selectedCard != null)
            {
                selectedCard = null;
            }

            if (selectedField != null)
            {
                selectedField.OffSelect();
                selectedField = null;
            }

            SingletonMonoBehaviour<BattleManager>.Instance.FieldSelector.Reset();

            SetHandSelectionMode(value);
        }

        /// <summary>
        /// Edits the SelectedObject in place; OnClick then reads only what remains. For example, if
        /// FirstSelectable is hand card A and nothing is selected, a tap on a field holding card B
        /// clears that field, and OnClick sees an empty tap.
        /// </summary>
        private void SelectedFilter(SelectedObject selected)
        {
            // チュートリアルの場合はターンエンド以外のボタンはクリックさせない
            if (SingletonMonoBehaviour<BattleManager>.Instance.IsTutorialBattle)
            {
                // The tutorial rule runs first, and the guidance rules below still apply after it.
                if (selected.Button != null && selected.Button.name != "btn_turnend")
                {
                    selected.DeselectButton();
                }
            }

            // ターンエンドしか選択できない場合
            if (TurnEndOnlySelectable)
            {
                if (selected.Button != null && selected.Button.name != "btn_turnend")
                {
                    selected.DeselectButton();
                }
                selected.DeselectCard();
                selected.DeselectField();
            }
            // メインのフェイズ
            else
            {
                // 選択できるカードが存在しない場合はフィルタしません
                if (FirstSelectable == null)
                {
                    // Without a guided card, cards, fields and buttons pass through, subject only
                    // to the tutorial rule.
                    return;
                }

                // ボタンは選択できない
                selected.DeselectButton();

                // 一体目が選択されていない場合
                if (selectedCard == null && selectedField == null)
                {
                    // 選択不正なカードを非選択状態にする
                    if (selected.Card != null && FirstSelectable != selected.Card)
                    {
                        // Before the first pick, only FirstSelectable survives, either tapped
                        // directly or as the occupant of the tapped field.
                        selected.DeselectCard();
                    }

                    // 選択不正なフィールドを非選択状態にする
                    if (selected.Field != null && FirstSelectable != selected.Field.card)
                    {
                        selected.DeselectField();
                    }
                }
                // 一体目が選択されている場合
                else
                {
                    // 選択不正なカードを非選択状態にする
                    selected.DeselectCard();

                    // 選択不正なフィールドを非選択状態にする
                    if (selected.Field != null && SecondSelectable != selected.Field)
                    {
                        // After the first pick, any card is stripped and only the SecondSelectable
                        // field survives.
                        selected.DeselectField();
                    }
                }
            }
        }

        /// <summary>
        /// 選択時の動作
        /// </summary>
        /// <param name="info"></param>
        private void OnClick(InputInfo info)
        {
            // Filtering comes first, so every branch below sees only permitted targets.
            SelectedFilter(info.selected);

            BattleButton button = info.selected.Button;
            BattleCardItem card = info.selected.Card;
            FieldController field = info.selected.Field;

            // 何もタップしていない場合
            if (button == null && card == null && field == null)
            {
                // An empty tap also covers a tap whose targets were all stripped by
                // SelectedFilter.
                if (CanDeselect)
                    DeselectAndSetHandSelectionMode(false);
                if (CanDrawSkip)
                    battleLogController.DrawSkip();
                return;
            }

            // ボタンは常にタップ可能
            if (button != null)
            {
                // Buttons are handled before the turn check, so they respond on the opponent's
                // turn whenever CanInput holds.
                button.OnClick();
                SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_79");
                return;
            }

            // A tap on one's own energy field with no hand card selected opens the energy dialog,
            // even outside one's own turn.
            if (field != null && field.isSelf && field.GetLocate() == CardLocate.Energy && selectedCard == null)
            {
                battleDialog.OpenEnergyDialog();
                return;
            }

            // 手札モードでない場合 - 手札の選択モードに切り替える
            if (card != null && !IsHandsMode)
            {
                // While the hand is collapsed, a tap on a card only expands the hand; a second tap
                // is needed to select it.
                DeselectAndSetHandSelectionMode(true);
                return;
            }

            // 自分のターンでない場合は処理しない
            if (!CanOperate)
            {
                // Everything below depends on the turn; outside one's own turn or during log
                // playback, the tap just clears the selection.
                Deselect();
                return;
            }

            // 選択モードでカードが選ばれた
            if (SelectionMode)
            {
                // 効果対象に選べるカードが選ばれた
                if (card != null && card.isSelect)
                {
                    // The card's selectId is sent as the target. Select also ends selection mode
                    // before the selection is cleared.
                    int cardId = (int)card.selectId;
                    Select(cardId);
                    Deselect();
                }
                // カードがフィールドに居る場合はフィールドとして扱う
                else if (field != null && field.card != null)
                {
                    // A field whose occupant is not marked is ignored, and selection mode stays
                    // on.
                    if (field.card.isSelect)
                    {
                        int cardId = (int)field.card.selectId;
                        Select(cardId);
                        Deselect();
                    }
                }
            }
            // 通常動作
            else
            {
                // カードを選択
                if (card != null)
                {
                    // Cards take precedence over fields when both were hit.
                    OnClickCard(card);
                }
                // フィールドを選択
                else if (field != null)
                {
                    OnClickField(field);
                }
            }
        }

        private void OnClickCard(BattleCardItem card)
        {
            // Each tap replaces the previous selection. Only one's own card is selected, puts
            // FieldManager into placement selection and opens its detail dialog; an opponent's
            // card just clears the selection.
            Deselect();

            // 自分のカード
            if (card.isSelf)
            {
                selectedCard = card;
                selectedCard.Select();

                SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe("SE_78");
                SingletonMonoBehaviour<FieldManager>.Instance.FieldSelectionMode(selectedCard);
                battleDialog.OpenCardDetailDialog(selectedCard.GetMasterCard());
            }

            // Guidance step: tapping the guided card moves the battle-log highlight to the
            // SecondSelectable field, or removes it when there is no second target.
            if (card == FirstSelectable)
            {
                if (SecondSelectable != null)
                {
                    StartCoroutine(battleLogController.HighlightField(SecondSelectable.fieldNumber));
                }
                else
                {
                    StartCoroutine(battleLogController.Unhighlight());
                }
            }
        }

        /// <summary>
        /// Branches on the current selection. With nothing selected, an own attack field that
        /// CanAttack becomes the attacker, and an own usable trigger field starts the trigger flow.
        /// With a hand card selected, an empty field is a placement. With an attacker selected, an
        /// opponent's field is an attack.
        /// </summary>
        private void OnClickField(FieldController field)
        {
            // 置いてない
            if (selectedCard == null && selectedField == null)
            {
                // 自分のフィールド
                if (field.isSelf)
                {
                    if (field.GetLocate() == CardLocate.Attack && field.CanAttack)
                    {
                        selectedField = field;
                        SingletonMonoBehaviour<BattleManager>.Instance.FieldSelector.SelectAttack(selectedField);
                        selectedField.OnSelect();
                    }
                    else if (field.GetLocate() == CardLocate.Trigger && field.CanUseTrigger)
                    {
                        Trigger(field);
                    }
                }
            }
            // カードを置いた
            else if (selectedCard != null)
            {
                // カードが置かれているフィールドを選んだら、選択し直す
                if (field.card != null)
                {
                    // Both selections end up null, so the recursive call takes the
                    // nothing-selected branch and can pick this field as an attacker.
                    DeselectAndSetHandSelectionMode(false);
                    OnClickField(field);
                }
                else
                {
                    Place(selectedCard, field);
                    Deselect();
                }
            }
            // 攻撃をした
            else if (selectedField != null)
            {
                // 自分のフィールドを選択したら入れ替える
                if (field.isSelf)
                {
                    // Switching attackers: after Deselect the recursive call treats the tap as a
                    // fresh pick.
                    Deselect();
                    OnClickField(field);
                }
                // 相手のフィールドを選択したら攻撃する
                else
                {
                    Attack(selectedField, field);
                    Deselect();
                }
            }

            // && binds tighter than ||, so the else branch below reads as (occupant is the guided
            // card and there is no second target) or (field is SecondSelectable); either case
            // clears the highlight.
            if (field.card == FirstSelectable && SecondSelectable != null)
            {
                StartCoroutine(battleLogController.HighlightField(SecondSelectable.fieldNumber));
            }
            else if (field.card == FirstSelectable && SecondSelectable == null || field == SecondSelectable)
            {
                StartCoroutine(battleLogController.Unhighlight());
            }
        }

        /// <summary>
        /// 長押しの時の動作
        /// </summary>
        /// <param name="info"></param>
        private void OnLongPress(InputInfo info)
        {
            // A directly tapped card takes precedence over the occupant of a tapped field;
            // anything else ends the long press.
            BattleCardItem card = null;

            // カードを取得
            if (info.selected.Card != null)
            {
                card = info.selected.Card;
            }
            // フィールドとかにあるカードを取得
            else if (info.selected.Field != null && info.selected.Field.card != null)
            {
                card = info.selected.Field.card;
            }
            else
            {
                return;
            }

            // 自分のカードかアタック位置のカードのみ
            if (card.isSelf || card.locate == CardLocate.Attack)
            {
                // Details open only for one's own cards or cards in the Attack location; other
                // cards are ignored.
                battleDialog.OpenCurrentCardDetailDialog(card);
            }
        }

        /// <summary>
        /// ドラッグ開始時の動作
        /// </summary>
        /// <param name="info"></param>
        private void OnDragStart(InputInfo info)
        {
            dragCard = info.selected.Card;
            dragField = info.selected.Field;

            // Dragging an opponent's card or field is discarded here.
            if (dragCard != null && !dragCard.isSelf)
            {
                dragCard = null;
            }
            if (dragField != null && !dragField.isSelf)
            {
                dragField = null;
            }

            if (dragCard != null)
            {
                // The tap selection is cleared and the hand forced open before the drag. The
                // offset means a card drawn 20 pixels right of the touch stays 20 pixels right of
                // it while moving.
                Deselect();
                SetHandSelectionMode(true);
                cardOffset = SingletonMonoBehaviour<BattleManager>.Instance.UICamera.WorldToScreenPoint(dragCard.transform.position) - info.point;
                SingletonMonoBehaviour<FieldManager>.Instance.FieldSelectionMode(dragCard);
            }
            else if (dragField != null)
            {
                Deselect();
                // Other own fields are still stored as dragField but get no attacker highlight.
                if (dragField.GetLocate() == CardLocate.Attack && dragField.CanAttack)
                {
                    SingletonMonoBehaviour<BattleManager>.Instance.FieldSelector.SelectAttack(dragField);
                    dragField.OnSelect();
                }
            }
        }

        /// <summary>
        /// ドラッグ時の動作
        /// </summary>
        /// <param name="info"></param>
        private void OnDrag(InputInfo info)
        {
            if (dragCard != null)
            {
                dragCard.CatchMove(info.point + cardOffset);
            }
            else if (dragField != null)
            {
                if (dragField.GetLocate() == CardLocate.Attack && dragField.CanAttack)
                {
                    // The target line is drawn only while the pointer is over a field marked
                    // isSelect.
                    if (info.selected.Field != null && info.selected.Field.isSelect)
                    {
                        effect.DrawTargetLineEffect(dragField, info.selected.Field);
                    }
                }
            }
        }

        /// <summary>
        /// ドロップ時の動作
        /// </summary>
        /// <param name="info"></param>
        private void OnDrop(InputInfo info)
        {
            if (dragCard != null)
            {
                // 選択できるフィールドにドロップしたらプレイする
                if (info.selected.Field != null && info.selected.Field.isSelect)
                {
                    // Place runs its own CanPlace check, so a marked field can still refuse the
                    // card.
                    Place(dragCard, info.selected.Field);
                }

                // Drag state is cleared whether or not the drop placed the card; hand mode stays
                // on.
                dragCard.isDrag = false;
                dragCard = null;
                SingletonMonoBehaviour<CardManager>.Instance.SetHandCardPosition();
                SingletonMonoBehaviour<BattleManager>.Instance.FieldSelector.Reset();
            }
            else if (dragField != null)
            {
                // 選択できるフィールドにドロップしたら攻撃する
                if (info.selected.Field != null && info.selected.Field.isSelect)
                {
                    Attack(dragField, info.selected.Field);
                }

                // Turned off here because Deselect skips the dragged field.
                dragField.OffSelect();
                dragField = null;
                SingletonMonoBehaviour<BattleManager>.Instance.FieldSelector.Reset();
            }
            // 何もドロップなかった・・・
            else
            {
                // A drop with no own card or field being dragged collapses the hand.
                SetHandSelectionMode(false);
            }
        }

        // 置くメソッドを呼ぶ
        private void Place(BattleCardItem selectedCard, FieldController field)
        {
            // The parameter shadows the selectedCard field, so the card passed in is checked, not
            // the tap selection. A failed check sends nothing.
            if (InputCommand.CanPlace(field, selectedCard))
            {
                inputCommand.SendPlaceCommand(field, selectedCard);
            }
        }

        // 攻撃するメソッドを呼ぶ
        private void Attack(FieldController selectedField, FieldController field)
        {
            // The parameter shadows the selectedField field, so the attacker passed in is used.
            if (InputCommand.CanAttack(selectedField, field))
            {
                inputCommand.SendAttackCommand(selectedField, field);
            }
        }

        // 鬼札発動のメソッドを呼ぶ
        private void Trigger(FieldController selectedField)
        {
            if (InputCommand.CanTrigger(selectedField))
            {
                // The trigger command is sent only from the confirm callback; null is passed as
                // the other callback.
                battleDialog.OpenTriggerUseConfirmDialog(selectedField.card.GetMasterCard(), () =>
                {
                    inputCommand.SendTriggerCommand(selectedField);
                }, null);
            }
        }

        /// <summary>
        /// 対象を選択するメソッド
        /// </summary>
        /// <param name="targetId">対象にするフィールドキーもしくはカードのユニークID</param>
        private void Select(int targetId)
        {
            Debug.Log("Select targetId: " + targetId);
            // Sends the stored command, args and selectId along with the chosen target, then
            // leaves selection mode.
            inputCommand.SendSelectCommand(selectionData.command, selectionData.args,
                selectionData.selectId, targetId);

            SelectionMode = false;
            selectionData = null;
        }

        /// <summary>
        /// ターンを終了する
        /// </summary>
        private void TurnEnd()
        {
            // The highlight is removed only if a guided card was set. The guidance state is then
            // cleared so the next turn starts unfiltered.
            SelectionMode = false;
            inputCommand.SendCommand(BattleApiCommand.TURN_END, null);
            if (FirstSelectable != null)
            {
                StartCoroutine(battleLogController.Unhighlight());
            }
            FirstSelectable = null;
            SecondSelectable = null;
            TurnEndOnlySelectable = false;
        }
    }
}
