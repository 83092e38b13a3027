/*
 * Holds one selection request: the command, its string arguments, the ID of the card asking for
 * the selection, and the candidate card IDs. Validate uses CardManager to check that the
 * requesting card and every candidate exist, and logs and returns false at the first missing one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class SelectionData
    {
        public readonly BattleApiCommand command;
        public readonly Dictionary<string, string> args;
        public readonly int selectId;
        public readonly int[] candidates;

        public SelectionData(BattleApiCommand command, Dictionary<string, string> args, int selectId, int[] candidates)
        {
            this.command = command;
            this.args = args;
            this.selectId = selectId;
            this.candidates = candidates;
        }

        /// <summary>
        /// An empty candidates array means only selectId is checked; a null array throws when
        /// iterated.
        /// </summary>
        public bool Validate()
        {
            if (CardManager.Instance.GetCard(selectId) == null)
            {
                Debug.LogError("selectionRequestCard is null. selectId: " + selectId);
                return false;
            }

            foreach (var candidateId in candidates)
            {
                var card = CardManager.Instance.GetCard(candidateId);
                if (card == null)
                {
                    Debug.LogError("candidateCard is null. selectId: " + candidateId);
                    return false;
                }
            }
            return true;
        }
    }
}
