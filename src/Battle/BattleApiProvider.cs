using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// バトルサーバーとのやりとり。コマンドを1つずつ送り、返ってきた current / snapshot を保持する。
    /// </summary>
    public class BattleApiProvider : MonoBehaviour
    {
        // BattleResponseInjecter がローカルの JSON に差し替える
        public Func<string, BattleApiCommand, Dictionary<string, string>, ObservableYieldInstruction<BattleResponse>> GetBattleAsync = ObservableClient.GetBattleAsync;

        //< 通信中
        public bool Connecting { get; private set; }

        public BattleModel CurrenModelt { get; private set; }
        public BattleModel SnapshotModel { get; private set; }

        public void SendCommand(BattleApiCommand cmd, Dictionary<string, string> args, Action onSuccess, Action<Exception> onError)
        {
            // Set before the coroutine starts, so a second command in the same frame sees it.
            Connecting = true;
            StartCoroutine(SendCommandCoroutine(cmd, args, onSuccess, onError));
        }

        IEnumerator SendCommandCoroutine(BattleApiCommand cmd, Dictionary<string, string> args, Action onSuccess, Action<Exception> onError)
        {
            var api = GetBattleAsync(SingletonMonoBehaviour<UserDataRepository>.Instance.battleId, cmd, args);
            yield return api;
            Connecting = false;

            // Server errors arrive as ApiException, network errors as ReturnTitleException.
            if (api.HasError)
            {
                Debug.LogWarning(cmd + " : " + api.Error.Message);
                if (onError != null) onError(api.Error);
                yield break;
            }

            CurrenModelt = api.Result.battle.current;
            SnapshotModel = api.Result.battle.snapshot;
            if (onSuccess != null) onSuccess();
        }
    }
}
