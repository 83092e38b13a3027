/*
 * Queues battle commands and sends them one at a time through the BattleManager singleton. A
 * command is sent only when the API is not connecting and the battle log is not playing; otherwise
 * it stays queued until CommandHandler runs again. Helper methods build place, attack, trigger,
 * lock and select commands from field numbers, and static checks test whether those actions are
 * allowed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle.Input {
    public class InputCommand : MonoBehaviour {
        [SerializeField]
        private BattleApiProvider api;

        [SerializeField]
        private BattleLogController battleLogController;

        private readonly Queue<CommandQueue> queue = new Queue<CommandQueue>();

        /// <summary>
        /// Sends at most one command per call, the oldest in the queue, with a null callback. A
        /// backlog of more than one command only produces a warning.
        /// </summary>
        public void CommandHandler() {
            if (api.Connecting) {
                Debug.LogWarning("通信中のためコマンド送信キャンセル.\nログ再生後送信.");
                return;
            }

            if (battleLogController.IsPlaying) {
                Debug.LogWarning("ログ再生中のためコマンド送信キャンセル.\nログ再生後送信.");
                return;
            }

            if (queue.Count > 1) {
                Debug.LogWarning("送信予定コマンドが複数ある.\ncount: " + queue.Count);
            }

            if (queue.Any()) {
                Debug.Log("コマンド送信.");
                var command = queue.Dequeue();
                SingletonMonoBehaviour<BattleManager>.Instance.SendBattleCommand(command.command, command.args, null);
            }
        }

        /// <summary>
        /// A REFRESH is dropped when the newest queued command is already a REFRESH, so consecutive
        /// refreshes collapse into one. Any other command is enqueued and a send is attempted
        /// immediately.
        /// </summary>
        public void SendCommand(CommandQueue commandStack) {
            // 最新が同じコマンドならスタックしない
            if (commandStack.command == BattleApiCommand.REFRESH &&
                queue.Any() &&
                queue.Last().command == BattleApiCommand.REFRESH) {
                Debug.LogWarning("<color=red>try to stack too many refresh command!!</color>");
                return;
            }

            queue.Enqueue(commandStack);

            this.CommandHandler();
        }

        public void SendCommand(BattleApiCommand command, Dictionary<string, string> args = null) {
            this.SendCommand(new CommandQueue(command, args));
        }

        public void SendPlaceCommand(FieldController field, BattleCardItem card) {
            this.SendCommand(CommandQueue.CreatePlace(field.fieldNumber, card.selectId));
        }

        public void SendAttackCommand(FieldController attackerField, FieldController defenderField) {
            this.SendCommand(CommandQueue.CreateAttack(attackerField.fieldNumber, defenderField.fieldNumber));
        }

        public void SendTriggerCommand(FieldController field) {
            this.SendCommand(CommandQueue.CreateTrigger(field.fieldNumber));
        }

        public void SendLockCommand(int fieldId) {
            this.SendCommand(CommandQueue.CreateLock(fieldId));
        }

        public void SendSelectCommand(BattleApiCommand command, Dictionary<string, string> args, int selectId, int targetId) {
            this.SendCommand(CommandQueue.CreateSelect(command, args, selectId, targetId));
        }
        /// <summary>
        /// Both arguments must be non-null. Beyond that the card is not inspected; only the field's
        /// CanPlace flag decides.
        /// </summary>
        public static bool CanPlace(FieldController field, BattleCardItem card) {
            if (field == null || card == null) {
                return false;
            }

            return field.CanPlace;
        }

        /// <summary>
        /// Both sides must qualify: the attacker needs CanAttack and the defender needs CanDamage.
        /// </summary>
        public static bool CanAttack(FieldController attackerField, FieldController defenderField) {
            if (attackerField == null || defenderField == null) {
                return false;
            }

            return attackerField.CanAttack && defenderField.CanDamage;
        }

        /// <summary>
        /// A trigger needs a field that holds a card, plus that field's CanUseTrigger flag.
        /// </summary>
        public static bool CanTrigger(FieldController field) {
            if (field == null || field.card == null) {
                return false;
            }

            return field.CanUseTrigger;
        }
    }
}
