/*
 * Plays a navigator voice line at fixed points of a running turn timer. For the player it plays
 * once 20 seconds have elapsed and again at 10 seconds left; for the enemy it plays once 10
 * seconds have elapsed. Each line is drawn at random from a pool that always holds the generic
 * time clips and gains situational clips from the board, hand and energy state read through
 * BattleManager, FieldManager and CardManager. Three flags make each cue play at most once per
 * countdown; they are cleared whenever the timer is stopped or at zero, which rearms them for the
 * next turn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle
{
    public class BattleTimerNaviVoice : MonoBehaviour
    {
        /// <summary>
        /// Thresholds in seconds and clip names for the player's turn; the remaining-time cue draws
        /// only from TimeOver.
        /// </summary>
        private static class PlayerNaviVoices
        {
            public const float ElapsedSeconds = 20f;
            public const float RemainingSeconds = 10f;
            public static readonly string[] Time = new string[]
            {
                "Navi_MyTurn_Time1",
                "Navi_MyTurn_Time2",
                "Navi_MyTurn_Time3"
            };
            public static readonly string[] CanSummon = new string[]
            {
                "Navi_MyTurn_TimeAnima"
            };
            public static readonly string[] CanAttack = new string[]
            {
                "Navi_MyTurn_TimeAnimaAttack"
            };
            public static readonly string[] CanPlaceTrigger = new string[]
            {
                "Navi_MyTurn_TimeTriggerSet"
            };
            public static readonly string[] CanPlaceEnergy = new string[]
            {
                "Navi_MyTurn_TimeEnergy"
            };
            public static readonly string[] TimeOver = new string[]
            {
                "Navi_MyTurn_TimeOver"
            };
        }

        private static class EnemyNaviVoices
        {
            public const float ElapsedSeconds = 10f;
            public static readonly string[] Time = new string[]
            {
                "Navi_EnemyTurn_Time1",
                "Navi_EnemyTurn_Time2",
                "Navi_EnemyTurn_Time3"
            };
            private static readonly string[] SmallAttacker = new string[]
            {
                "Navi_EnemyTurn_TimeAnimaSmall"
            };
            private static readonly string[] NormalAttacker = new string[]
            {
                "Navi_EnemyTurn_TimeAnimaNormal"
            };
            private static readonly string[] BigAttacker = new string[]
            {
                "Navi_EnemyTurn_TimeAnimaBig"
            };
            public static readonly string[] Trigger = new string[]
            {
                "Navi_EnemyTurn_TimeTrigger"
            };
            public static readonly string[] Energy = new string[]
            {
                "Navi_EnemyTurn_TimeEnergy"
            };

            /// <summary>
            /// Chooses the attacker clip by power band: below 1000 is small, 1000 to 1999 is
            /// normal, and 2000 or more is big. For example, 1500 gives the normal clip.
            /// </summary>
            public static string[] GetAttacker(int power)
            {
                if (power < 1000)
                {
                    return SmallAttacker;
                }
                if (power < 2000)
                {
                    return NormalAttacker;
                }
                return BigAttacker;
            }
        }

        [SerializeField]
        private BattleNavi battleNavi;

        [SerializeField]
        private BattleTimer timer;

        /// <summary>
        /// Set once its cue has played, so the cue is not repeated within one countdown.
        /// </summary>
        private bool playerElapsedSecondsEnded;

        private bool playerRemainingSecondsEnded;

        private bool enemyElapsedSecondsEnded;

        private void Update()
        {
            // This reset also runs after a timeout, since the timer then reports zero and InCount
            // false.
            if (!timer.InCount || timer.RemainingTime <= 0f)
            {
                playerElapsedSecondsEnded = false;
                playerRemainingSecondsEnded = false;
                enemyElapsedSecondsEnded = false;
                return;
            }
            // The side comes from BattleManager, not from the timer's own IsSelfTurn.
            if (BattleManager.Instance.IsSelfTurn)
            {
                // Elapsed time is TimeLimit minus RemainingTime, e.g. with a 60 second limit this
                // fires once 40 seconds or fewer remain.
                if (!playerElapsedSecondsEnded && timer.TimeLimit - timer.RemainingTime >= PlayerNaviVoices.ElapsedSeconds)
                {
                    playerElapsedSecondsEnded = true;
                    battleNavi.PlayNaviVoice(GetNaviVoiceForPlayerElapsedSeconds());
                }
                // Fires at 10 seconds left; with a limit of 30 or less both player lines fall due
                // on the same frame.
                if (!playerRemainingSecondsEnded && timer.RemainingTime <= PlayerNaviVoices.RemainingSeconds)
                {
                    playerRemainingSecondsEnded = true;
                    battleNavi.PlayNaviVoice(GetNaviVoiceForPlayerRemainingSeconds());
                }
            }
            else if (!enemyElapsedSecondsEnded && timer.TimeLimit - timer.RemainingTime >= EnemyNaviVoices.ElapsedSeconds)
            {
                enemyElapsedSecondsEnded = true;
                battleNavi.PlayNaviVoice(GetNaviVoiceForEnemyElapsedSeconds());
            }
        }

        /// <summary>
        /// Summoning counts as possible only when some player attack field can take a card and some
        /// hand card costs no more than the available energy. With 2 energy, a cost-2 card
        /// qualifies and a cost-3 card does not. With every condition true the pool has seven
        /// clips: three time clips and one per condition.
        /// </summary>
        private string GetNaviVoiceForPlayerElapsedSeconds()
        {
            int availableEnergyCount = BattleManager.Instance.PlayerData.AvailableEnergyCount;
            IEnumerable<FieldController> attackFields = from x in FieldManager.Instance.PlayerFields
                where x.GetLocate() == CardLocate.Attack
                select x;
            BattleCardItem[] playerHandCards = CardManager.Instance.GetPlayerHandCards();
            IEnumerable<FieldController> placeableAttackFields = from x in attackFields
                where x.CanPlace
                select x;
            IEnumerable<BattleCardItem> affordableHandCards = from x in playerHandCards
                where x.GetCost() <= availableEnergyCount
                select x;
            IEnumerable<FieldController> attackReadyFields = from x in attackFields
                where x.CanAttack
                select x;
            bool canSummon = placeableAttackFields.Any() && affordableHandCards.Any();
            bool canAttack = attackReadyFields.Any();
            bool canPlaceTrigger = BattleManager.Instance.PlayerData.CanPlaceTrigger;
            bool canPlaceEnergy = BattleManager.Instance.PlayerData.CanPlaceEnergy;
            List<string> list = new List<string>();
            list.AddRange(BattleTimerNaviVoice.PlayerNaviVoices.Time);
            if (canSummon)
            {
                list.AddRange(BattleTimerNaviVoice.PlayerNaviVoices.CanSummon);
            }
            if (canAttack)
            {
                list.AddRange(BattleTimerNaviVoice.PlayerNaviVoices.CanAttack);
            }
            if (canPlaceTrigger)
            {
                list.AddRange(BattleTimerNaviVoice.PlayerNaviVoices.CanPlaceTrigger);
            }
            if (canPlaceEnergy)
            {
                list.AddRange(BattleTimerNaviVoice.PlayerNaviVoices.CanPlaceEnergy);
            }
            // The integer Random.Range excludes its upper bound, so each pool entry is equally
            // likely. The pool is never empty because the time clips are always added.
            return list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// The pool holds only the time-over clip, so that clip is always returned.
        /// </summary>
        private string GetNaviVoiceForPlayerRemainingSeconds()
        {
            List<string> list = new List<string>();
            list.AddRange(BattleTimerNaviVoice.PlayerNaviVoices.TimeOver);
            return list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Builds the enemy pool from the enemy's board. The attacker clip follows the highest
        /// power among occupied enemy attack fields, the trigger clip needs a card in any enemy
        /// trigger field, and the energy clip needs at least 3 available energy.
        /// </summary>
        private string GetNaviVoiceForEnemyElapsedSeconds()
        {
            int availableEnergyCount = BattleManager.Instance.EnemyData.AvailableEnergyCount;
            IEnumerable<FieldController> enemyAttackFields = from x in FieldManager.Instance.EnemyFields
                where x.GetLocate() == CardLocate.Attack
                select x;
            IEnumerable<FieldController> enemyTriggerFields = from x in FieldManager.Instance.EnemyFields
                where x.GetLocate() == CardLocate.Trigger
                select x;
            // Skips null entries and empty fields so GetPower is only called on placed cards.
            IEnumerable<FieldController> occupiedAttackFields = from x in enemyAttackFields
                where x != null && x.card != null
                select x;
            // Max throws on an empty sequence, so zero is used when no attack field is occupied;
            // hasAttacker is then false and the power goes unused.
            int attackerHighestPower = occupiedAttackFields.Any() ? occupiedAttackFields.Max((FieldController x) => x.card.GetPower()) : 0;
            FieldController strongestAttacker = occupiedAttackFields.FirstOrDefault((FieldController x) => x.card.GetPower() == attackerHighestPower);
            bool hasAttacker = strongestAttacker != null;
            bool hasTrigger = enemyTriggerFields.Any((FieldController x) => x.card != null);
            bool hasEnoughEnergy = availableEnergyCount >= 3;
            List<string> list = new List<string>();
            list.AddRange(BattleTimerNaviVoice.EnemyNaviVoices.Time);
            if (hasAttacker)
            {
                list.AddRange(BattleTimerNaviVoice.EnemyNaviVoices.GetAttacker(attackerHighestPower));
            }
            if (hasTrigger)
            {
                list.AddRange(BattleTimerNaviVoice.EnemyNaviVoices.Trigger);
            }
            if (hasEnoughEnergy)
            {
                list.AddRange(BattleTimerNaviVoice.EnemyNaviVoices.Energy);
            }
            return list[Random.Range(0, list.Count)];
        }
    }
}
