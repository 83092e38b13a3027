/*
 * Sets which battle field slots can be selected for each input mode: placing a card, choosing an
 * attack target, placing a trigger, placing energy, picking from a given list, or returning to
 * idle. Every public method first re-reads all field references from the FieldManager singleton.
 * It then assigns isSelect on the player fields, the player energy field, the player target, the
 * enemy fields, the enemy energy field and the enemy target, calling OnSelector or OffSelector on
 * some of them. Whether a slot qualifies depends on whether it holds a card, on FieldController
 * flags, and on the PlayerData flags held by the BattleManager singleton.
 */
using UnityEngine;

namespace Battle {
    public class FieldSelector : MonoBehaviour {
        private FieldController[] playerField;
        private FieldController[] enemyField;
        private FieldController playerTarget;
        private FieldController enemyTarget;
        private FieldController playerEnergyField;
        private FieldController enemyEnergyField;

        /// <summary>
        /// Caches the six field references from FieldManager. Each public method calls this first,
        /// so every mode works on the manager's current fields rather than ones captured by an
        /// earlier call.
        /// </summary>
        private void SetFieldSelector() {
            playerField = SingletonMonoBehaviour<FieldManager>.Instance.PlayerFields;
            enemyField = SingletonMonoBehaviour<FieldManager>.Instance.EnemyFields;
            playerTarget = SingletonMonoBehaviour<FieldManager>.Instance.PlayerTarget;
            enemyTarget = SingletonMonoBehaviour<FieldManager>.Instance.EnemyTarget;
            playerEnergyField = SingletonMonoBehaviour<FieldManager>.Instance.PlayerEnergyField;
            enemyEnergyField = SingletonMonoBehaviour<FieldManager>.Instance.EnemyEnergyField;
        }

        public void SelectCard() {
            SetFieldSelector();

            // Attack-location fields accept a card whenever they are empty. Other player fields
            // must be empty and also need PlayerData.CanPlaceTrigger, so an empty non-attack slot
            // stays unselectable while CanPlaceTrigger is false.
            for (var i = 0; i < playerField.Length; ++i) {
                if (playerField[i].GetLocate() == CardLocate.Attack) {
                    playerField[i].isSelect = playerField[i].card == null;
                    playerField[i].OnSelector();
                } else {
                    playerField[i].isSelect = playerField[i].card == null && SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.CanPlaceTrigger;
                    playerField[i].OnSelector();
                }
            }

            playerEnergyField.isSelect = SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.CanPlaceEnergy;
            playerEnergyField.OnSelector();
            playerTarget.isSelect = false;

            // The enemy side is only flagged unselectable here; neither OnSelector nor OffSelector
            // is called on those fields in this mode.
            for (var i = 0; i < enemyField.Length; ++i) {
                enemyField[i].isSelect = false;
            }

            enemyEnergyField.isSelect = false;
            enemyTarget.isSelect = false;
        }

        public void SelectAttack(FieldController field) {
            SetFieldSelector();

            for (var i = 0; i < playerField.Length; ++i) {
                playerField[i].isSelect = false;
                playerField[i].OffSelect();
            }

            playerEnergyField.isSelect = false;
            playerTarget.isSelect = false;
            // Starts true and is cleared when any enemy field holds a card in the Attack location.
            // The enemy target is therefore offered only when no enemy field holds such a card.
            var isEnemyTargetable = true;

            for (var i = 0; i < enemyField.Length; ++i) {
                // Each enemy field is offered as a target exactly when its CanDamage flag is set,
                // whether or not it holds a card.
                enemyField[i].isSelect = enemyField[i].CanDamage;

                if (enemyField[i].card != null && enemyField[i].card.locate == CardLocate.Attack) {
                    isEnemyTargetable = false;
                }

                enemyField[i].OnSelector();
            }

            enemyEnergyField.isSelect = false;

            // An attacking field with CanForceDirect overrides the check above, making the enemy
            // target selectable even when an Attack card is present.
            if (field.CanForceDirect) {
                isEnemyTargetable = true;
            }

            enemyTarget.isSelect = isEnemyTargetable;
            enemyTarget.OnSelector();
        }

        public void SelectTrigger() {
            SetFieldSelector();

            for (var i = 0; i < playerField.Length; ++i) {
                // Unlike SelectCard, attack-location fields are always unselectable here. Only
                // empty non-attack fields qualify, and only while CanPlaceTrigger holds.
                if (playerField[i].GetLocate() == CardLocate.Attack) {
                    playerField[i].isSelect = false;
                    playerField[i].OnSelector();
                } else {
                    playerField[i].isSelect = playerField[i].card == null && SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.CanPlaceTrigger;
                    playerField[i].OnSelector();
                }
            }

            playerEnergyField.isSelect = SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.CanPlaceEnergy;
            playerEnergyField.OnSelector();
            playerTarget.isSelect = false;

            for (var i = 0; i < enemyField.Length; ++i) {
                enemyField[i].isSelect = false;
                enemyField[i].OffSelector();
            }

            enemyEnergyField.isSelect = false;
            enemyTarget.isSelect = false;
        }

        public void SelectEnergy() {
            Debug.Log("Energy select mode");
            SetFieldSelector();

            for (var i = 0; i < playerField.Length; ++i) {
                playerField[i].isSelect = false;
            }

            playerEnergyField.isSelect = SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.CanPlaceEnergy;
            playerEnergyField.OnSelector();
            playerTarget.isSelect = false;

            for (var i = 0; i < enemyField.Length; ++i) {
                enemyField[i].isSelect = false;
                enemyField[i].OffSelector();
            }

            enemyEnergyField.isSelect = false;
            enemyTarget.isSelect = false;
        }

        /// <summary>
        /// Switches every field and target off, then enables only the fields whose numbers appear
        /// in selects, resolving each through FieldManager.GetField. An empty list leaves nothing
        /// selectable, and a repeated number simply selects the same field again.
        /// </summary>
        public void SelectFromList(System.Collections.Generic.List<int> selects) {
            SetFieldSelector();

            for (var i = 0; i < playerField.Length; ++i) {
                playerField[i].isSelect = false;
                playerField[i].OffSelector();
            }

            for (var i = 0; i < enemyField.Length; ++i) {
                enemyField[i].isSelect = false;
                enemyField[i].OffSelector();
            }

            playerEnergyField.isSelect = false;
            playerTarget.isSelect = false;
            enemyEnergyField.isSelect = false;
            enemyTarget.isSelect = false;

            for (var i = 0; i < selects.Count; ++i) {
                var field = SingletonMonoBehaviour<FieldManager>.Instance.GetField(selects[i]);
                field.isSelect = true;
                field.OnSelector();
            }
        }

        /// <summary>
        /// Returns the board to idle. Player fields and the player energy field get isSelect true
        /// while their selector display is switched off, and every enemy field and both targets
        /// become unselectable.
        /// </summary>
        public void Reset() {
            SetFieldSelector();

            for (var i = 0; i < playerField.Length; ++i) {
                playerField[i].isSelect = true;
                playerField[i].OffSelector();
            }

            playerEnergyField.isSelect = true;
            playerEnergyField.OffSelector();
            playerTarget.isSelect = false;

            for (var i = 0; i < enemyField.Length; ++i) {
                enemyField[i].isSelect = false;
                enemyField[i].OffSelector();
            }

            enemyEnergyField.isSelect = false;
            enemyTarget.isSelect = false;
            enemyTarget.OffSelector();
        }
    }
}
