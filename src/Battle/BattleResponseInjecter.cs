/*
 * Replaces the battle API with a canned reply. Awake sets the battle id to "local" and points the
 * provider's GetBattleAsync at a method that returns the JSON in responseAsset.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Battle.Network;
using Utf8Json;

namespace Battle
{
    public class BattleResponseInjecter : MonoBehaviour
    {
        [SerializeField]
        BattleApiProvider battleApiProvider;

        [SerializeField]
        TextAsset responseAsset;

        void Awake()
        {
            SingletonMonoBehaviour<UserDataRepository>.Instance.battleId = "local";
            battleApiProvider.GetBattleAsync = GetBattleAsync;
        }

        /// <summary>
        /// Ignores battleId, cmd and args. Each call parses the text asset again and completes at
        /// once.
        /// </summary>
        public ObservableYieldInstruction<BattleResponse> GetBattleAsync(string battleId, BattleApiCommand cmd, Dictionary<string, string> args = null)
        {
            var json = responseAsset.text;
            var battle = JsonSerializer.Deserialize<BattleResponse>(json);
            return Observable.Return(battle).ToYieldInstruction(false);
        }
    }
}
