/*
 * Picks the single object an input is aimed at from the objects under the pointer, in priority
 * order: a BattleButton, then a card, then a field, then the field linked to a BattleSummon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle.Input {
    public class SelectedObject {
        public SelectedObject(IEnumerable<GameObject> objects) {
            // A null list leaves all three properties null, the same as Default.
            if (objects == null) {
                return;
            }

            this.Button = objects.Select(x => x.GetComponent<BattleButton>()).FirstOrDefault(x => x != null);
            if (this.Button != null) {
                return;
            }

            // Among cards, the one with the highest GetLayer value that is not being dragged wins,
            // so a dragged card is passed over in favour of the one beneath it.
            this.Card = objects.Select(x => x.GetComponent<BattleCardItem>()).Where(x => x != null).OrderByDescending(x => x.GetLayer()).FirstOrDefault(x => !x.isDrag);
            if (this.Card != null) {
                return;
            }

            this.Field = objects.Select(x => x.GetComponent<FieldController>()).FirstOrDefault(x => x != null);
            if (this.Field != null) {
                return;
            }

            // A summon counts only if it is linked to a field, and that field fills Field rather
            // than a property of the summon's own.
            var summon = objects.Select(x => x.GetComponent<BattleSummon>()).FirstOrDefault(x => x != null && x.Field != null);
            if (summon != null) {
                this.Field = summon.Field;
                return;
            }
        }

        private SelectedObject() {
        }

        public static readonly SelectedObject Default = new SelectedObject();

        public BattleButton Button { get; private set; }
        public BattleCardItem Card { get; private set; }
        public FieldController Field { get; private set; }

        public void DeselectButton() {
            this.Button = null;
        }

        public void DeselectCard() {
            this.Card = null;
        }

        public void DeselectField() {
            this.Field = null;
        }

        public void DeselectAll() {
            this.DeselectButton();
            this.DeselectCard();
            this.DeselectField();
        }
    }
}
