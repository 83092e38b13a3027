using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using MessagePack;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Utf8Json;
using Battle;

public static class ObservableClient
{
    public class ReturnTitleException : Exception
    {
        public ReturnTitleException() { }
        public ReturnTitleException(string message) : base(message) { }
        public ReturnTitleException(string message, Exception inner) : base(message, inner) { }
    }


    private const string maintenanceText = "エラーコード：999\n\nサーバメンテナンス中です。\n詳しくはお知らせをご確認ください。";
    private const string NetworkErrorText = "エラーコード：440\n\nネットワークが繋がっていません。";
    
    // Header情報
    public static Dictionary<string, string> headers = new Dictionary<string, string>();

    private static string GetUri(string uri)
    {
        return System.IO.Path.Combine(Configs.URI, uri);
    }

    public static IEnumerator DialogHandler<TModel>(ObservableYieldInstruction<TModel> observable) where TModel : ResponseBase
    {
        if (observable.HasError)
        {
            yield return ShowDialog(observable.Error.Message);
        }
        else
        {
            // エラーダイアログ
            if (!String.IsNullOrEmpty(observable.Result.Message))
            {
                yield return ShowDialog(observable.Result.Message);
            }
            
            // お知らせ
            if (observable.Result.Notifications != null)
            {
                yield return ShowDialog(observable.Result.Notifications.Message);
                if(observable.Result.Notifications.Code == 100000) // Title行き
                {
                    SceneManager.LoadScene(Scene.Title.ToString());
                }
            }
        }
    }

    private static IEnumerator ShowDialog(string message)
    {
        int errorCode = 0;
        if (message.Contains(Const.ERROR_CODE_APP_UPDATE.ToString())) errorCode = Const.ERROR_CODE_APP_UPDATE;
        else if(message.Contains(Const.ERROR_CODE_MAINTENANCE.ToString())) errorCode = Const.ERROR_CODE_MAINTENANCE;
        else if(message.Contains("440")) errorCode = 440;

        var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Single, new SingleDialogData { text = message, errorCode = errorCode }, false);
        yield return dialog.WaitForDecide();
        if (dialog.decisionType == DecisionType.No)
        {
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

            if (errorCode != 0)
            {
                headers.Remove("X-Session-Id");
                SceneManager.LoadScene(Scene.Title.ToString());
            }
        }

    }

    private static UniRx.IObservable<TModel> CommonHandler<TModel>(this UniRx.IObservable<UnityWebRequest> self, bool throwOnError = false) where TModel : ResponseBase
    {
        return self
            .Timeout(TimeSpan.FromSeconds(Const.WEBREQUEST_TIMEOUT_SECONDS)) // 30秒でタイムアウト
            .Do(obj =>
            {
#if !RELEASE
                Debug.LogFormat("{0}\n{1}", obj.url, obj.downloadHandler.text);
#endif
            })
            .Select(obj => JsonSerializer.Deserialize<TModel>(obj.downloadHandler.data))
            .SelectMany(model =>
            {
                return Observable.Create<TModel>(observer =>
                {
                    // サーバーエラー処理
                    if (model.Errors != null)
                    {
                        if (model.Errors.Code == Const.ERROR_CODE_APP_UPDATE)
                        {
                            observer.OnError(new ApiException(model.Errors));
                        }
                        else if (model.Errors.Code == Const.ERROR_CODE_MAINTENANCE)
                        {
                            observer.OnError(new ApiException(model.Errors));
                        }
                        else
                        {
                            observer.OnError(new ApiException(model.Errors));
                        }
                    }
                    else if (model.Notifications != null && model.Notifications.Code == 100000 && throwOnError)
                    {
                        //　お知らせ100000はAPI硬直によるもの。Title遷移となる
                        observer.OnError(new ReturnTitleException(model.Notifications.Message));
                    }
                    else
                    {
                        observer.OnNext(model);
                    }

                    observer.OnCompleted();
                    return Disposable.Empty;
                });
            })
            .Catch((UnityWebRequestErrorException ex) => {
                //　ネットワーク系エラー
                if(ex != null)
                {
                    return Observable.Throw<TModel>(new ReturnTitleException(NetworkErrorText));
                }
                else
                {
                    return Observable.Throw<TModel>(new ReturnTitleException(maintenanceText));
                }

            })
            .PublishLast().RefCount();
    }

    public static ObservableYieldInstruction<TModel> Get<TModel>(string uri, bool throwOnError = false) where TModel : ResponseBase
    {
        return ObservableUnityWebRequest
            .GetWWW(GetUri(uri), headers)
            .CommonHandler<TModel>(throwOnError)
            .ToYieldInstruction(throwOnError: throwOnError);
    }

    public static ObservableYieldInstruction<TModel> Post<TModel>(string uri, Dictionary<string, string> data = null, bool throwOnError = false) where TModel : ResponseBase
    {
        return ObservableUnityWebRequest
            .PostWWW(GetUri(uri), headers, data)
            .CommonHandler<TModel>(throwOnError)
            .ToYieldInstruction(throwOnError: throwOnError);
    }

    public static ObservableYieldInstruction<BattleResponse> GetBattleAsync(string battleId)
    {
        var request = ObservableUnityWebRequest
                        .GetWWW(GetUri(string.Format("battles/{0}", battleId)), headers);
        var obs = request.CommonHandler<BattleResponse>();

        return obs.ToYieldInstruction();
    }

    public static ObservableYieldInstruction<BattleResponse> GetBattleAsync(string battleId, BattleCommand command, long selectId, long place)
    {
        if(BattleTest.UseStringCommand)
        {
            var cmd = BattleTest.EnumToStringCommand(command);
            var request = ObservableUnityWebRequest
                            .GetWWW(GetUri(string.Format(BattleTest.URLFormat, battleId, cmd, selectId, place)), headers);
            var obs = request.CommonHandler<BattleResponse>();

            return obs.ToYieldInstruction(throwOnError: false);
            
        }
        else
        {
            var request = ObservableUnityWebRequest
                            .GetWWW(GetUri(string.Format(BattleTest.URLFormat, battleId, (int)command, selectId, place)), headers);
            var obs = request.CommonHandler<BattleResponse>();
            return obs.ToYieldInstruction(throwOnError: false);
        }
    }

    public static ObservableYieldInstruction<BattleResponse> GetBattleAsync(string battleId, BattleApiCommand cmd, Dictionary<string, string> args = null)
    {
        var apicommand = cmd.ToString().ToLower();

        var baseurl = "battle/" + battleId + "?command=" + apicommand;
        var opurl = string.Empty;
        if(args != null)
        {
            foreach (KeyValuePair<string, string> kv in args)
            {
                opurl += "&" + kv.Key + "=" + kv.Value;
            }
        }

        var url = baseurl + opurl;
        var request  = ObservableUnityWebRequest.GetWWW(GetUri(url), headers);

        var obs = request.CommonHandler<BattleResponse>();
        return obs.ToYieldInstruction(throwOnError: false);
    }


    public static ObservableYieldInstruction<BattleResponse> CreateBattleAsync(BattleType battleType, string battleTargetId)
    {
        var url = GetBattleCreateUrlBase(battleType, battleTargetId);
        var args = GetBattleCreateArgs(battleType, battleTargetId);
        var finalurl = BuildURL(url, args);
        var geturi = GetUri(finalurl);
        Debug.Log("GET URI URL"); Debug.Log(geturi);

        var request = ObservableUnityWebRequest
                            .GetWWW(GetUri(finalurl), headers);
        var obs = request.CommonHandler<BattleResponse>();

        return obs.ToYieldInstruction(throwOnError: false);
    }

    public static ObservableYieldInstruction<BattleResponse> CreateBattleAsyncByPid(BattleType battleType, string battleTargetPlayerId)
    {
        var url = GetBattleCreateUrlBase(battleType, battleTargetPlayerId);
        var args = GetBattleCreateArgs(battleType, battleTargetPlayerId);
        args.Add("mode", "pid");

        var finalurl = BuildURL(url, args);
        var geturi = GetUri(finalurl);
        Debug.Log("GET URI URL"); Debug.Log(geturi);

        var request = ObservableUnityWebRequest
                            .GetWWW(GetUri(finalurl), headers);
        var obs = request.CommonHandler<BattleResponse>();

        return obs.ToYieldInstruction(throwOnError: false);
    }


    public static ObservableYieldInstruction<BattleResponse> CloseBattleAsync(string battleId)
    {
        var url = "battle/close/" + battleId;
        var request = ObservableUnityWebRequest
                            .GetWWW(GetUri(url), headers);
        var obs = request.CommonHandler<BattleResponse>();

        return obs.ToYieldInstruction(throwOnError: false);
    }


    public static string BuildURL(string baseUrl, Dictionary<string, string> dict)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(baseUrl);
        sb.Append("?");

        foreach (KeyValuePair<string, string> kv in dict)
        {
            sb.Append(kv.Key);
            sb.Append("=");
            sb.Append(kv.Value);
            sb.Append("&");
        }
        return sb.ToString();
    }



    private static string GetBattleCreateUrlBase(BattleType battleType, string targetId)
    {
        var strbt = ((int)battleType).ToString();
        var url = string.Empty;
        if (SingletonMonoBehaviour<DebugData>.Instance.isDebugMode)
        {
            url = "battle/createdebug/" + strbt + "/" + targetId;
        }
        else
        {
            url = "battle/create/" + strbt + "/" + targetId;
        }

        // main battle特有の処理
        if (battleType == BattleType.MATCH_RANK)
        {
            url += "/" + SingletonMonoBehaviour<UserDataRepository>.Instance.multiBattleHomeModel.Schedule[0].EventId.ToString();
        }

        return url;
    }

    private static Dictionary<string, string> GetBattleCreateArgs(BattleType battleType, string battleTargetId)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        if (SingletonMonoBehaviour<DebugData>.Instance.isDebugMode)
        {
            if (SingletonMonoBehaviour<DebugData>.Instance.isShuffle)
            {
                dict.Add("btl_dbg_shuffle", "1");
            }
            dict.Add("btl_user1_hp", SingletonMonoBehaviour<DebugData>.Instance.myLife.ToString());
            dict.Add("btl_user2_hp", SingletonMonoBehaviour<DebugData>.Instance.enemyLife.ToString());
            dict.Add("btl_user1_energy", SingletonMonoBehaviour<DebugData>.Instance.myEnergy.ToString());
            dict.Add("btl_user2_energy", SingletonMonoBehaviour<DebugData>.Instance.enemyEnergy.ToString());
        }

        return dict;
    }
}
