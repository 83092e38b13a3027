/*
 * Runs Photon matchmaking and the message protocol for a two-player battle. Rooms are joined or
 * created through JoinFriendRoom or the ranked coroutine, and Photon's callbacks fire one-shot
 * Action fields through ExecDelegate. Commands go out through SendCommand or SendCommandReady as a
 * command name followed by '_'-joined arguments, and arrive back in ResponseMessage.
 * ResponseMessage parses each message and moves matching forward: Prepare, then Ready or Start,
 * then SceneChange, which loads the Battle scene. Health check, game over, turn end and handshake
 * each pair a ping with a timeout coroutine, and the matching pong stops or disarms that timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;
using Battle;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Battle.Network
{
    /// <summary>
    /// ルーム接続や接続待ち・通常ターン終了とゲームオーバー時の各種処理はrpcViewではなくこちらのクラスに記載してください
    /// </summary>
    public class PhotonManager : SingletonMonoBehaviour<PhotonManager>
    {
        /// <summary>
        /// rpcViewは/ClassRPCから相対、Whole配下
        /// </summary>
        [SerializeField]
        public MessageRPCView view;
        /// <summary>
        /// Awake instantiates this prefab as a child and takes view from its children, so the
        /// prefab must contain a MessageRPCView.
        /// </summary>
        [SerializeField]
        public GameObject rpcPrefab;

        /// <summary>
        /// Commands travel as text. SendCommand writes a member's ToString(), and ResponseMessage
        /// parses the first '_'-separated field back, so renaming a member changes what both peers
        /// send and accept.
        /// </summary>
        public enum BattleRPCCommand
        {
            Prepare, //ルームへの入室メッセージ
            Ready,   //対戦情報交換完了メッセージ
            Start,   //対戦情報交換依頼メッセージ
            SceneChange, //シーンチェンジ命令
            TurnEnd, //ターンエンドメッセージ
            BattleEnd, //バトル終了メッセージ
            Abort,   //落ちたとき
            HealthCheckPing, // ヘルスチェックpingメッセージ
            HealthCheckPong, // ヘルスチェックpongメッセージ
            GameoverPing, // ゲームオーバーpingメッセージ
            GameoverPong, // ゲームオーバーpongメッセージ
            TurnEndPing, // ターンエンドpingメッセージ
            TurnEndPong,  // ターンエンドpongメッセージ
            HandshakePing, // ハンドシェイクpingメッセージ
            HandshakePong, // ハンドシェイクpongメッセージ
        }

        /// <summary>
        /// Set by OnReceivedRoomListUpdate and cleared by ConnectPhoton. IsReady requires it, so a
        /// fresh connection is not ready until the first room list arrives.
        /// </summary>
        public bool isRefreshRoomList = false;
        private string battleID = "111111";

        #region Battle callbacks
        /// <summary>
        /// These are one-shot callbacks: ExecDelegate runs each at most once and then nulls it. A
        /// callback has to be set again before each Photon call that should trigger it.
        /// </summary>
        private Action onCreateRoomSuccess = null;
        private Action onCreateRoomFailed = null;
        private Action onJoinRoomSuccess = null;
        private Action onJoinRoomFailed = null;
        private Action onJoinLobby = null;
        private Action onRandomJoinFailed = null;
        #endregion Battle callbacks

        //rank
        private IEnumerator rankCoroutine = null;

        public Action onTurnEnd = null;

        /// <summary>
        /// Passed to CreatePVP when the master handles Start, so SetMatchType has to run before
        /// matching or UNKNOWN is sent.
        /// </summary>
        [SerializeField]
        private global::BattleType matchType = global::BattleType.UNKNOWN;

        //matching
        private BattleStarter.MatchingCallback matchCallback = null;

        // base値
        private int maxRetry = 3;
        /// <summary>
        /// Handshake timeouts allowed before failure. With 1, the first timeout retries and the
        /// second reports failure, so there are at most two pings over about 6 seconds.
        /// </summary>
        private int maxHandShakeRetry = 1; // 疎通

        // ヘルスチェック
        private IEnumerator healthCheckTimer;
        private Action onHealthCheckSuccss;
        private Action onHealthCheckFailed;

        // ゲームオーバー
        private IEnumerator gameoverTimer;
        private Action onGameoverSuccss;
        private Action onGameoverFailed;

        // ターンエンド
        private IEnumerator turnEndTimer;
        /// <summary>
        /// Set true by a pong or by StopTurnEnd, so a TurnEndTimer still waiting ends without
        /// calling failure. It is set false again before every new ping.
        /// </summary>
        private bool abortTurnEndTimer = false; // 相互通信済みのフラグ
        private Action onTurnEndScuccess;
        private Action onTurnEndFailed;
        /// <summary>
        /// Counts turn-end retries against maxRetry (3). Timeouts at counts 0, 1 and 2 retry and
        /// the fourth timeout fails, which gives up to four pings over about 12 seconds. Only
        /// OnTurnEndSuccess resets it, so StartTurnEnd carries over a previous count.
        /// </summary>
        private int retryCount = 0;

        // Photon自己診断
        private IEnumerator selfCheckCoroutine = null; // 自己診断プロトコル

        // ハンドシェイク(疎通)
        private IEnumerator handshakeTimer;
        /// <summary>
        /// Works like abortTurnEndTimer, but for the handshake timer.
        /// </summary>
        private bool abortHandshake = false; // 相互通信済みのフラグ
        private Action onHandshakeSuccess;
        private Action onHandshakeFailed;
        /// <summary>
        /// Reset only by OnHandshakeSuccess, so StartHandshake continues from any count left by an
        /// earlier failed handshake.
        /// </summary>
        private int handshakeRetryCount = 0;

        // Use this for initialization
        private void Awake()
        {
            // view is replaced with the instantiated child's MessageRPCView, which overwrites any
            // inspector value. SetupRPCCallback needs this view, hence the order.
            GameObject battleRpc = Instantiate(rpcPrefab, transform);
            view = battleRpc.GetComponentInChildren<MessageRPCView>();
            SetupRPCCallback();
        }

        /// <summary>
        /// RPCコールバックのセットアップ
        /// </summary>
        public void SetupRPCCallback()
        {
            // Routes every message the view receives into ResponseMessage.
            view.SetRPCCallback(ResponseMessage);
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void ConnectPhoton()
        {
            isRefreshRoomList = false;
            PhotonNetwork.ConnectUsingSettings("v1.0");
            Debug.Log("Photon Connecting...");
        }

        public bool IsReady()
        {
            return PhotonNetwork.connectedAndReady && isRefreshRoomList == true;
        }

        private void OnConnectedToMaster()
        {
            Debug.Log("On Connected Master");
        }

        private void OnJoinedLobby()
        {
            Debug.Log("PhotonManager OnJoinedLobby");
            // Registers ResponseMessage with the view again on each lobby join, the same call that
            // SetupRPCCallback makes.
            view.SetRPCCallback(ResponseMessage);
            Debug.Log("Lobby is default=" + PhotonNetwork.lobby.IsDefault);
            Debug.Log("Lobby=" + PhotonNetwork.lobby.Name);
            ExecDelegate(ref onJoinLobby);
        }

        private void OnCreatedRoom()
        {
            ExecDelegate(ref onCreateRoomSuccess);
        }

        private void OnJoinedRoom()
        {
            Debug.Log("PhotonManager OnJoinedRoom");
            Debug.Log(" Im Maser? " + PhotonNetwork.isMasterClient);
            ExecDelegate(ref onJoinRoomSuccess);

            // Only the non-master client sends Prepare. The master answers it by stopping its
            // ranked queue and sending its Ready data.
            if (!PhotonNetwork.isMasterClient)
            {
                SendCommand(BattleRPCCommand.Prepare, PhotonTargets.Others);
            }
        }

        private void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            Debug.Log("PhotonManager OnPhotonCreateRoomFailed");
            ExecDelegate(ref onCreateRoomFailed);
        }

        private void OnPhotonJoinRoomFailed()
        {
            Debug.Log("PhotonManager OnPhotonJoinRoomFailed");
            // A failed join by name fires the random-join failure callback. JoinFriendRoom relies
            // on this to fall back to creating the room.
            ExecDelegate(ref onRandomJoinFailed);
        }

        private void OnDisconnectedFromPhoton()
        {
            Debug.Log("PhotonManager OnDisconnectedFromPhoton");
        }

        public void OnSendMessage()
        {
            view.SendMessageRPC(string.Empty, PhotonTargets.Others);
        }

        private void OnPhotonRandomJoinFailed()
        {
            Debug.Log("On Photon Random Join Failed");
            ExecDelegate(ref onRandomJoinFailed);
        }

        /// <summary>
        /// Runs the callback once, then clears it. Clearing happens after the call returns, so a
        /// new delegate that the callback stores in the same field is discarded.
        /// </summary>
        private void ExecDelegate(ref Action action)
        {
            if (action != null)
            {
                action();
                action = null;
            }
        }

        /// <summary>
        /// Joins the room named keyword. If that join fails, it creates a two-player friend room
        /// with the same name instead, and onJoinFriendRoomFinished runs after whichever of the two
        /// succeeds.
        /// </summary>
        public void JoinFriendRoom(string keyword, Action onJoinFriendRoomFinished = null)
        {
            this.onJoinRoomSuccess = () =>
            {
                Debug.Log("join room success");
                Debug.Log("RoomName => " + PhotonNetwork.room.Name);
                if (onJoinFriendRoomFinished != null)
                {
                    onJoinFriendRoomFinished();
                }
            };

            this.onRandomJoinFailed = () =>
            {
                Debug.Log("join room failed");
                // Cleared so that, after the fallback, only the create path through
                // onCreateRoomSuccess reports completion.
                this.onJoinRoomSuccess = null;
                CreateFriendRoom(keyword, onJoinFriendRoomFinished);
            };

            PhotonNetwork.JoinRoom(keyword);
        }

        public void StartRankedQueue()
        {
            Debug.Log("Start Ranked Queue");
            // The enumerator is kept so StopRankedQueue can stop this exact coroutine. A
            // successful join or a received Prepare stops it.
            rankCoroutine = _RankCoroutine();
            StartCoroutine(rankCoroutine);
        }

        public void StopRankedQueue()
        {
            if (rankCoroutine != null)
            {
                StopCoroutine(rankCoroutine);
            }
        }

        /// <summary>
        /// Widens the accepted tier range on each pass. With myRank 1, pass i accepts tiers 1-i
        /// through 1+i, so pass 2 accepts -1 through 3. Each pass spends one second on every
        /// matching room, then hosts its own ranked room for 10 seconds and leaves it. After five
        /// passes without a match, it reports TimeOut to matchCallback if one is set.
        /// </summary>
        public IEnumerator _RankCoroutine()
        {
            var maxTryCount = 5;
            var interval = 10;
            var myRank = 1;
            var currentDiff = 0;

            //一定時間の間は差分プラス１したレートの部屋を探す。合致する部屋がなかったら自分でルームを作る。
            //レート帯の部屋が満室だったら次に進む

            for (int i = 0; i < maxTryCount; i++)
            {
                currentDiff = i;
                var rooms = GetValidRankedRoom(myRank, currentDiff);
                foreach (var room in rooms)
                {
                    // If this join succeeds, the coroutine stops itself, so the remaining rooms,
                    // room creation and LeaveRoom are all skipped.
                    this.onJoinRoomSuccess = () =>
                    {
                        StopRankedQueue();
                    };
                    PhotonNetwork.JoinRoom(room.Name);
                    yield return new WaitForSeconds(1.0f);
                }
                // Cleared before hosting. While this client hosts, the opponent's Prepare stops
                // the coroutine instead, through StopRankedQueue in ResponseMessage.
                this.onJoinRoomSuccess = null;
                CreateRankedRoom(myRank);
                yield return new WaitForSeconds((float)interval);
                // Reached only when no opponent arrived during the interval. Leaving the room lets
                // the next, wider pass search again.
                PhotonNetwork.LeaveRoom();
            }

            if (matchCallback != null)
            {
                StartCoroutine(matchCallback(BattleStarter.ResultMatching.TimeOut, 0, 0));
            }
        }

        /// <summary>
        /// Filters the cached lobby room list to rooms that have a free seat, have match_type
        /// "ranked", and have a tier within tier±diff inclusive. Friend rooms fail this because
        /// they publish no tier. The tier is unboxed straight to int, so it must have been stored
        /// as an int, as CreateRankedRoom does.
        /// </summary>
        private List<RoomInfo> GetValidRankedRoom(int tier, int diff)
        {
            RoomInfo[] roomInfoArray = PhotonNetwork.GetRoomList();

            List<RoomInfo> result = new List<RoomInfo>();

            foreach (var roomInfo in roomInfoArray)
            {
                // Rooms hold two players, so a count of 2 or more means the room is full.
                if (roomInfo.PlayerCount >= 2)
                {
                    continue;
                }

                object roomTier = null;
                object matchType = null;
                if (roomInfo.CustomProperties.TryGetValue("tier", out roomTier) &&
                    roomInfo.CustomProperties.TryGetValue("match_type", out matchType) &&
                    (string)matchType == "ranked")
                {
                    var value = (int)roomTier;
                    if ((tier - diff) <= value && value <= (tier + diff))
                    {
                        result.Add(roomInfo);
                    }
                }

            }

            return result;
        }

        public void CreateFriendRoom(string roomName, Action onCreateFriendRoomFinished = null)
        {
            Debug.Log("Create Friend Room");
            // Only the keys listed in CustomRoomPropertiesForLobby appear in the lobby room list,
            // so GetValidRankedRoom sees this room's match_type but no tier.
            RoomOptions roomOptions = new RoomOptions()
            {
                IsVisible = true,
                IsOpen = true,
                MaxPlayers = 2,
                CustomRoomProperties = new Hashtable() { { "match_type", "friend" } },
                CustomRoomPropertiesForLobby = new string[] { "match_type" }
            };
            this.onCreateRoomSuccess = onCreateFriendRoomFinished;
            PhotonNetwork.CreateRoom(roomName, roomOptions, null);
        }

        public void CreateRankedRoom(int tier)
        {
            Debug.Log("Create Ranked Room");
            RoomOptions roomOptions = new RoomOptions()
            {
                IsVisible = true,
                IsOpen = true,
                MaxPlayers = 2,
                CustomRoomProperties = new Hashtable() { { "match_type", "ranked" }, { "tier", tier } },
                CustomRoomPropertiesForLobby = new string[] { "match_type", "tier" }
            };

            Debug.Log("Create Ranked Room!");

            // A fresh GUID names each ranked room, which keeps hosted rooms' names distinct.
            var roomName = Guid.NewGuid();
            this.onCreateRoomSuccess = () =>
            {
                Debug.Log("Create Ranked Room Success =>" + roomName.ToString());
            };

            this.onCreateRoomFailed = () =>
            {
                Debug.Log("Create Ranked Room Failed");
            };
            PhotonNetwork.CreateRoom(roomName.ToString(), roomOptions, null);
        }

        public void OnReceivedRoomListUpdate()
        {
            // Records that a room list has arrived, which IsReady requires.
            isRefreshRoomList = true;

            RoomInfo[] rooms = PhotonNetwork.GetRoomList();

            if (rooms.Length == 0)
            {
                Debug.Log("ルームが一つもありません");
            }
            else
            {
                for (int i = 0; i < rooms.Length; i++)
                {
                    Debug.Log("RoomName:" + rooms[i].name);
                }
            }
        }

        /// <summary>
        /// Builds the text as the command name, plus '_' and arg when arg is non-empty: SceneChange
        /// with arg "42" gives "SceneChange_42". The receiver splits on every '_', so an arg
        /// containing '_' arrives as several fields.
        /// </summary>
        public void SendCommand(BattleRPCCommand cmd, PhotonTargets tgt = PhotonTargets.All, string arg = "")
        {
            string text = cmd.ToString();
            if (arg != string.Empty)
            {
                text += "_" + arg;
            }
            Debug.Log("Send Command");

            view.SendMessageRPC(text, tgt);
        }

        /// <summary>
        /// Sends "Ready_&lt;playerId&gt;_&lt;partnerId&gt;_&lt;leaderCardId&gt;" to the other
        /// player. The receiver needs all four fields, and the partner and card IDs must parse as
        /// integers.
        /// </summary>
        public void SendCommandReady()
        {
            string text = BattleRPCCommand.Ready.ToString();
            var playerId = SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId;
            var partnerId = SingletonMonoBehaviour<UserDataRepository>.Instance.common.PartnerId.ToString();
            var cardId = SingletonMonoBehaviour<UserDataRepository>.Instance.common.LeaderCardId.ToString();
            text += "_" + playerId + "_" + partnerId + "_" + cardId;

            Debug.Log("Send Command Ready");
            view.SendMessageRPC(text, PhotonTargets.Others);
        }

        private void SendMessageRPC(string text)
        {
            view.SendMessageRPC("rpc test message", PhotonTargets.All);
        }

        public void SetMatchType(global::BattleType type)
        {
            this.matchType = type;
        }

        public void SetMatchingCallback(BattleStarter.MatchingCallback cb)
        {
            this.matchCallback = cb;
        }

        /// <summary>
        /// The master offers its data with Ready. The other client sends Start with its player ID
        /// to ask the master to create the battle; Start goes to All, but only the master acts on
        /// it.
        /// </summary>
        public void OnRpcReady()
        {
            if (PhotonNetwork.isMasterClient)
            {
                SendCommandReady();
            }
            else
            {
                var playerId = SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId;
                SendCommand(BattleRPCCommand.Start, PhotonTargets.All, playerId);
            }
        }

        /// <summary>
        /// BattleControllerからロジックを移行
        /// </summary>
        /// <param name="rpcMess"></param>
        private void ResponseMessage(MessageRPCView.RpcMessage rpcMess)
        {
            Debug.Log("ResponseMessage: " + rpcMess.text);

            var message = rpcMess.text;
            // Splits on every '_': field 0 is the command, and the later fields are its arguments
            // in the order they were sent.
            string[] text_args = message.Split('_');
            string commandName = text_args[0];
            BattleRPCCommand command;
            // Parsing ignores case. Enum.TryParse also accepts numeric strings, so "4" parses as
            // TurnEnd.
            if (!Enum.TryParse(commandName, true, out command))
            {
                Debug.LogWarning("Unknown RPC command: " + commandName);
                return;
            }
            switch (command)
            {
                case BattleRPCCommand.Prepare:
                    // Prepare reaches the master when the other client joins. Matching is over, so
                    // the ranked queue stops and the master answers with its Ready data.
                    StopRankedQueue();
                    SendCommandReady();
                    break;
                case BattleRPCCommand.Ready:
                    if (text_args.Length < 4)
                    {
                        Debug.LogWarning("Invalid Ready message: " + message);
                        break;
                    }
                    var enemyPlayerID = text_args[1];
                    var enemyPartnerID = text_args[2];
                    var enemyCardID = text_args[3];
                    int enemyPartnerNum;
                    int enemyCardNum;
                    if (!int.TryParse(enemyPartnerID, out enemyPartnerNum) || !int.TryParse(enemyCardID, out enemyCardNum))
                    {
                        Debug.LogWarning("Invalid Ready message: " + message);
                        break;
                    }
                    // The opponent's player ID is stored as a string. The partner and leader card
                    // IDs go to the matching callback along with Success.
                    SingletonMonoBehaviour<UserDataRepository>.Instance.battleEnemyPid = enemyPlayerID;
                    if (matchCallback != null)
                    {
                        StartCoroutine(matchCallback(BattleStarter.ResultMatching.Success, enemyPartnerNum, enemyCardNum));
                    }
                    break;
                case BattleRPCCommand.Start:
                    if (text_args.Length < 2)
                    {
                        Debug.LogWarning("Invalid Start message: " + message);
                        break;
                    }
                    if (PhotonNetwork.isMasterClient)
                    {
                        // Closing the room stops any third client from joining while the battle is
                        // being created.
                        PhotonNetwork.room.IsOpen = false;
                        var enemyPlayerId = text_args[1];
                        SingletonMonoBehaviour<UserDataRepository>.Instance.battleEnemyPid = enemyPlayerId;

                        // Once CreatePVP reports the new battle ID, SceneChange carrying that ID
                        // goes to All, so both clients, including the master, store it and load
                        // the Battle scene.
                        var CreateBattleCallback = new Action<string>(battleId =>
                        {
                            Debug.Log("battle create finish");
                            SendCommand(BattleRPCCommand.SceneChange, PhotonTargets.All, battleId);
                        });
                        var myPlayerID = SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId;
                        StartCoroutine(SingletonMonoBehaviour<BattleStarter>.Instance.CreatePVP(myPlayerID, enemyPlayerId, matchType, CreateBattleCallback));
                    }
                    break;
                case BattleRPCCommand.SceneChange:
                    if (text_args.Length < 2)
                    {
                        Debug.LogWarning("Invalid SceneChange message: " + message);
                        break;
                    }
                    var bid = text_args[1];
                    SingletonMonoBehaviour<UserDataRepository>.Instance.battleId = bid;
                    SceneManager.LoadScene("Battle");
                    break;
                case BattleRPCCommand.TurnEnd:
                    Debug.Log("Turn End Command");
                    SingletonMonoBehaviour<BattleManager>.Instance.OnEnemySendCommand();
                    break;
                case BattleRPCCommand.BattleEnd:
                    if (PhotonNetwork.isMasterClient)
                    {
                    }
                    break;
                case BattleRPCCommand.Abort:

                    break;
                // Each ping is answered with its pong to Others. Receiving a pong completes the
                // sender's pending check and stops or disarms its timer.
                case BattleRPCCommand.HealthCheckPing:
                    SendCommand(BattleRPCCommand.HealthCheckPong, PhotonTargets.Others);
                    break;
                case BattleRPCCommand.HealthCheckPong:
                    OnHealthCheckSuccess();
                    break;
                case BattleRPCCommand.GameoverPing:
                    SendCommand(BattleRPCCommand.GameoverPong, PhotonTargets.Others);
                    break;
                case BattleRPCCommand.GameoverPong:
                    Debug.Log("<color=green>TurnEnd - 対戦相手からの応答を確認 =</color>");

                    OnGameoverSuccess();
                    break;
                case BattleRPCCommand.TurnEndPing:
                    Debug.Log("<color=cyan> Get TurnEndPing =</color>");
                    // The turn-end ping doubles as the turn-end notice, so every received ping,
                    // retries included, calls OnEnemySendCommand again.
                    SendCommand(BattleRPCCommand.TurnEndPong, PhotonTargets.Others);
                    SingletonMonoBehaviour<BattleManager>.Instance.OnEnemySendCommand();
                    break;
                case BattleRPCCommand.TurnEndPong:
                    Debug.Log("<color=cyan> Get TurnEndPong - 対戦相手が戦況を更新しました =</color>");
                    OnTurnEndSuccess();
                    break;
                case BattleRPCCommand.HandshakePing:
                    // The pong goes to All, so the answering client also receives its own pong and
                    // runs OnHandshakeSuccess.
                    SendCommand(BattleRPCCommand.HandshakePong, PhotonTargets.All);
                    break;
                case BattleRPCCommand.HandshakePong:
                    OnHandshakeSuccess();
                    break;
                default:
                    break;
            }
        }

        
        /// <summary>
        /// Waits waitSec plus one frame, then calls action unconditionally. It can only be
        /// cancelled by StopCoroutine on the stored enumerator, which the health-check and
        /// game-over success paths do.
        /// </summary>
        private IEnumerator Timer(float waitSec, Action action)
        {
            yield return new WaitForSeconds(waitSec);
            Debug.Log("<color=green> Coroutine Timeout =</color>");
            yield return null;
            action();
        }


        // ********** ヘルスチェック ***********
        public void StartHealthCheck(Action onSuccess, Action onFailed)
        {
            Debug.Log("Start HealthCheck");
            onHealthCheckFailed = onFailed;
            onHealthCheckSuccss = onSuccess;
            // The enumerator is stored before it starts so OnHealthCheckSuccess can stop it. If no
            // pong arrives within 5 seconds, failure fires.
            healthCheckTimer = Timer(5f, OnHealthCheckFailed);
            SendCommand(BattleRPCCommand.HealthCheckPing, PhotonTargets.Others);
            StartCoroutine(healthCheckTimer);
        }

        private void StopHealthCheck()
        {
            if (healthCheckTimer != null)
            {
                StopCoroutine(healthCheckTimer);
            }
        }

        private void OnHealthCheckFailed()
        {
            ExecDelegate(ref onHealthCheckFailed);
        }

        private void OnHealthCheckSuccess()
        {
            StopHealthCheck();
            ExecDelegate(ref onHealthCheckSuccss);
        }

        // ********** ここまでヘルスチェック ***********


        // ********** ゲームオーバー ***********
        public void StartGameover(Action onSuccess, Action onFailed)
        {
            Debug.Log("Start Gameover");
            onGameoverSuccss = onSuccess;
            onGameoverFailed = onFailed;
            // Same pattern as the health check: a 5 second timer that the GameoverPong handler
            // stops through OnGameoverSuccess.
            gameoverTimer = Timer(5f, OnGameoverFailed);
            SendCommand(BattleRPCCommand.GameoverPing, PhotonTargets.Others);
            StartCoroutine(gameoverTimer);
        }

        private void StopGameover()
        {
            if (gameoverTimer != null)
            {
                StopCoroutine(gameoverTimer);
            }
        }

        private void OnGameoverFailed()
        {
            ExecDelegate(ref onGameoverFailed);
        }

        private void OnGameoverSuccess()
        {
            StopGameover();
            ExecDelegate(ref onGameoverSuccss);
        }
        // ********** ここまでゲームオーバー ***********


        /******************** ターンエンド*******************************/
        public void SetTurnEndTimerAbortFlag(bool abort)
        {
            Debug.Log("change abort turn end timer to");
            Debug.Log(abort);
            this.abortTurnEndTimer = abort;
        }

        // 開始
        public void StartTurnEnd(Action onSuccess, Action onFailed)
        {
            Debug.Log("<color=green>TurnEnd - 対戦相手にターンエンド通知を行います =</color>");

            this.abortTurnEndTimer = false;
            SetTurnEndTimerAbortFlag(false);
            onTurnEndScuccess = onSuccess;
            onTurnEndFailed = onFailed;
            // 3 second timeout. When it expires, OnTurnEndFailed either retries or fails,
            // depending on retryCount.
            turnEndTimer = TurnEndTimer(3f, OnTurnEndFailed);
            SendCommand(BattleRPCCommand.TurnEndPing, PhotonTargets.Others);
            StartCoroutine(turnEndTimer);
        }

        // リトライ
        public void RetryTurnEnd()
        {
            Debug.Log("<color=green>TurnEnd - リトライ処理を開始します =</color>");
            this.retryCount += 1;
            Debug.Log(this.retryCount);
            SetTurnEndTimerAbortFlag(false);
            turnEndTimer = TurnEndTimer(3f, OnTurnEndFailed);
            SendCommand(BattleRPCCommand.TurnEndPing, PhotonTargets.Others);
            StartCoroutine(turnEndTimer);
        }

        // 終了
        private void StopTurnEnd()
        {
            SetTurnEndTimerAbortFlag(true);
            if (turnEndTimer != null)
            {
                StopCoroutine(turnEndTimer);
                Debug.Log("<color=green>TurnEnd Timer停止 =</color>");
            }
        }

        /* 失敗 */
        private void OnTurnEndFailed()
        {
            // This runs inside the expiring timer. StopTurnEnd stops that coroutine before
            // RetryTurnEnd assigns a new timer to turnEndTimer.
            StopTurnEnd();
            Debug.Log("<color=green>TurnEnd - 相互通信失敗 =</color>");
            if (this.retryCount >= this.maxRetry)
            {
                Debug.Log("<color=green>TurnEnd - 相互通信失敗 リトライ回数上限です =</color>");
                ExecDelegate(ref onTurnEndFailed);
            }
            else
            {
                Debug.Log("<color=green>TurnEnd - 相互通信失敗 リトライします =</color>");
                RetryTurnEnd();
            }

        }

        /* 成功 */
        private void OnTurnEndSuccess()
        {
            // 相互間死活確定
            Debug.Log("<color=green> TurnEnd - 相互通信成功 =</color>");
            // Success only disarms the running timer through the flag; the timer runs out its 3
            // seconds and then does nothing.
            SetTurnEndTimerAbortFlag(true);
            retryCount = 0;
            ExecDelegate(ref onTurnEndScuccess);
        }

        /// <summary>
        /// Like Timer, but after the wait it reads abortTurnEndTimer and skips action when the flag
        /// is set, so a pong that arrived in the meantime prevents the failure path.
        /// </summary>
        private IEnumerator TurnEndTimer(float waitSec, Action action) // 時間を引数に取る、引数が打てにうるので見やすさ&安全性は向上
        {
            yield return new WaitForSeconds(waitSec);
            Debug.Log("<color=green> Coroutine Timeout =</color>");
            yield return null;
            Debug.Log("<color=green> AbortFlag=</color>");
            Debug.Log(this.abortTurnEndTimer);
            if (this.abortTurnEndTimer == false)
            {
                action();
            }
        }

        /******************** ターンエンド 終わり ********************/

        /******************** Photon自己診断 **************************/
        // 自己診断処理開始
        public void StartSelfCheck(Action onDisconnected)
        {
            // Stored so StopSelfCheck can stop this coroutine, which means StartSelfCheck is
            // expected to run first.
            selfCheckCoroutine = _SelfCheck(onDisconnected);
            StartCoroutine(selfCheckCoroutine);
        }

        //自己診断処理終了
        public void StopSelfCheck()
        {
            Debug.Log("<color=purple> Photon network disconnected!! </color>");
            StopCoroutine(selfCheckCoroutine);
        }

        /// <summary>
        /// Polls PhotonNetwork.connected every 5 seconds. On the first check that finds no
        /// connection, it calls a non-null onDisconnected once and ends; with a null callback it
        /// keeps polling.
        /// </summary>
        private IEnumerator _SelfCheck(Action onDisconnected)
        {
            Debug.Log("<color=purple> Photon Network Self check start!! </color>");
            while (true)
            {
                yield return new WaitForSeconds(5f);
                if (PhotonNetwork.connected)
                {
                    Debug.Log("<color=purple> Photon Network is ALIVE </color>");
                    yield return null;
                }
                else if (onDisconnected != null)
                {
                    Debug.Log("<color=purple> Photon network disconnected!! </color>");
                    onDisconnected();
                    yield break;
                }
            }
        }
        /******************** Photon自己診断 終わり *******************/

        /******************** ハンドシェイク **************************/
        public void SetHandshakeTimerAbortFlag(bool abort)
        {
            Debug.Log("change handshake flag to");
            Debug.Log(abort);
            this.abortHandshake = abort;
        }

        // 開始
        public void StartHandshake(Action onSuccess, Action onFailed)
        {
            Debug.Log("<color=magenta> - 疎通確認 =</color>");
            onHandshakeSuccess = onSuccess;
            onHandshakeFailed = onFailed;
            SendHandshakePing();
        }

        // リトライ
        public void RetryHandshake()
        {
            Debug.Log("<color=magenta> - RETRY 疎通確認 =</color>");
            this.handshakeRetryCount += 1;
            Debug.Log(this.handshakeRetryCount);
            SendHandshakePing();
        }

        private void SendHandshakePing()
        {
            this.SetHandshakeTimerAbortFlag(false);
            // Every ping, whether the first try or a retry, clears the flag and gets a new 3
            // second timer.
            handshakeTimer = HandshakeTimer(3f, OnHandshakeFailed);
            SendCommand(BattleRPCCommand.HandshakePing, PhotonTargets.Others);
            StartCoroutine(handshakeTimer);
        }

        // 終了
        private void StopHandshake()
        {
            this.SetHandshakeTimerAbortFlag(true);
            if (handshakeTimer != null)
            {
                StopCoroutine(handshakeTimer);
                Debug.Log("<color=magenta> - Stop handshake timer =</color>");
            }
        }

        /* 失敗 */
        private void OnHandshakeFailed()
        {
            // Called from the expiring timer. With maxHandShakeRetry 1, the first timeout retries
            // and the second reports failure.
            StopHandshake();
            Debug.Log("<color=magenta> - handshake 失敗 =</color>");
            if (this.handshakeRetryCount >= this.maxHandShakeRetry)
            {
                Debug.Log("<color=magenta> - handshake リトライ回数上限です =</color>");
                ExecDelegate(ref onHandshakeFailed);
            }
            else
            {
                Debug.Log("<color=magenta> - handshake リトライします =</color>");
                RetryHandshake();
            }
        }

        /* 成功 */
        private void OnHandshakeSuccess()
        {
            Debug.Log("<color=magenta> - handshake 相互通信成功 =</color>");
            // Disarms the timer through the flag instead of stopping it, and resets the retry
            // count for the next handshake.
            this.SetHandshakeTimerAbortFlag(true);
            this.handshakeRetryCount = 0;
            ExecDelegate(ref onHandshakeSuccess);
        }

        private IEnumerator HandshakeTimer(float waitSec, Action action) // 時間を引数に取る、引数が打てにうるので見やすさ&安全性は向上
        {
            yield return new WaitForSeconds(waitSec);
            yield return null;
            // A success during the wait sets abortHandshake, so the expired timer does nothing.
            if (this.abortHandshake == false)
            {
                action();
            }
        }
        /********************ハンドシェイク 終わり ********************/

    }
}
