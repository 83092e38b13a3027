/*
 * Starts battles and drives Photon matchmaking. Friend, lesson and AI battles are created through
 * ObservableClient. StartBattle then stores the new battle id in UserDataRepository and sends the
 * START command, calling back only on success. Ranked, friend and room matches first connect to
 * Photon through _SetupPhoton and then hand the match type and callback to PhotonManager. Room
 * names of the form friend_A_B are built and parsed here to find friends who are playing or who
 * share a room with this player.
 */
using Battle.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Battle
{
    public class BattleStarter : SingletonMonoBehaviour<BattleStarter>
    {
        public enum ResultRoomId
        {
            Valid,
            Invalid
        }

        public enum ResultMatching
        {
            Success,
            TimeOut,
            NoRoom
        }

        /// <summary>
        /// Every match-start method below hands this to PhotonManager through SetMatchingCallback;
        /// because it is a coroutine, it can yield.
        /// </summary>
        public delegate IEnumerator MatchingCallback(ResultMatching resultMatching, int partnerId, int leaderCardId);
        /// <summary>
        /// The first array lists friends found in full rooms; the second lists the other player ids
        /// from rooms whose names include this player.
        /// </summary>
        public delegate void GetPlayingFriendCallback(UserFriendModel[] playingFriendModels, string[] invitingFriendPlayerIds);
        public delegate void CheckRoomIdCallback(ResultRoomId resultRoomId);

        /// <summary>
        /// Errors from either request are only logged, and in that case onBattleStart is never
        /// called.
        /// </summary>
        public IEnumerator CreatePVP(string myPid, string enemyPid, global::BattleType type = global::BattleType.MATCH_FRIEND, Action<string> onBattleStart = null)
        {
            // BattleStart
            var api = ObservableClient.CreateBattleAsyncByPid(type, enemyPid);
            yield return api;
            if (api.HasError)
            {
                UnityEngine.Debug.LogError(api.Error);
                yield break;
            }

            // The battle id comes from the create response and is then used for the START request.
            var battleId = api.Result.battle.current.battleId;

            yield return StartBattle(battleId, ()=> 
            {
                if (onBattleStart != null) onBattleStart(battleId);
            });
        }

        public IEnumerator StartBattle(string battleId, Action callback)
        {
            // The id is stored before the request, so it stays set even when START fails.
            SingletonMonoBehaviour<UserDataRepository>.Instance.battleId = battleId;
            var api = ObservableClient.GetBattleAsync(battleId, BattleApiCommand.START, null);
            yield return api;
            if (api.HasError)
            {
                UnityEngine.Debug.LogError(api.Error);
                yield break;
            }

            if (callback != null) callback();
        }

        /// <summary>
        /// Returns at once if already connected. Otherwise it waits frame by frame, and the loop
        /// ends only when PhotonManager's IsReady returns true.
        /// </summary>
        IEnumerator _SetupPhoton()
        {
            //PhotonNetworkに繋げていなければ繋げる
            if (!PhotonNetwork.connected)
            {
                SingletonMonoBehaviour<PhotonManager>.Instance.ConnectPhoton();
                while (!SingletonMonoBehaviour<PhotonManager>.Instance.IsReady())
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Both players build the same key because the smaller id goes first: ids 42 and 17 give
        /// friend_17_42 whichever player calls. Both ids must parse as int, or int.Parse throws.
        /// </summary>
        string GetFriendMatchRoomKey(string friendId)
        {
            var myPid = SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId;

            int friendPid = int.Parse(friendId);
            int myPidInt = int.Parse(myPid);

            // friend_XX_YY（XX<YY）の形で、両プレイヤーIDの昇順に並べる
            string roomKey = "friend_";

            if (myPidInt < friendPid)
            {
                roomKey += myPidInt + "_" + friendPid;
            }
            else
            {
                roomKey += friendPid + "_" + myPidInt;
            }

            return roomKey;
        }

        bool IsTakePlace(List<string> roomPids, string pid)
        {
            if(roomPids.Contains(pid))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Splits at underscores and takes the second and third parts, so friend_17_42 gives 17 and
        /// 42. A name with fewer than three parts yields two "0" entries, so callers always get two
        /// ids.
        /// </summary>
        List<string> GetPlayerIdsByRoomName(string roomName)
        {
            string[] roomWords = roomName.Split('_');
            List<string> roomPids = new List<string>();

            if(roomWords.Length < 3)
            {      
                Debug.Log("room name invalid" + roomName);
                roomPids.Add("0");
                roomPids.Add("0");
            }
            else
            {
                string pid1 = roomWords[1];
                string pid2 = roomWords[2];

                roomPids.Add(pid1);
                roomPids.Add(pid2);
            }

            return roomPids;
        }

        string GetEnemyPid(List<string> roomPids, string myPid)
        {
            if (roomPids.Contains(myPid))
            {
                return roomPids.Find(id => id != myPid);
            }

            return string.Empty;
        }

        /// <summary>
        /// The lesson id is sent as a string in the opponent id argument of CreateBattleAsyncByPid.
        /// </summary>
        public IEnumerator StartLessonBattle(int lessonId, System.Action callback, global::BattleType type = global::BattleType.CPU_LESSON)
        {
            var api = ObservableClient.CreateBattleAsyncByPid(type, lessonId.ToString());
            yield return api;
            if (api.HasError)
            {
                UnityEngine.Debug.LogError(api.Error);
                yield break;
            }

            var battleId = api.Result.battle.current.battleId;
            yield return StartCoroutine(StartBattle(battleId, callback));
        }

        public IEnumerator StartAiBattle(AiBattleDifficulty aiDiff, System.Action callback, global::BattleType type = global::BattleType.CPU)
        {
            // The difficulty's enum value is sent as the opponent id; a member with value 2 is
            // sent as "2".
            var nDiff = (int)aiDiff;
            var api = ObservableClient.CreateBattleAsyncByPid(type, nDiff.ToString());
            yield return api;
            if (api.HasError)
            {
                UnityEngine.Debug.LogError(api.Error);
                yield break;
            }

            var battleId = api.Result.battle.current.battleId;
            yield return StartCoroutine(StartBattle(battleId, callback));
        }

        public IEnumerator StartRankMatchBattleMatching(MatchingCallback callback)
        {
            yield return StartCoroutine(_SetupPhoton());

            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchType(global::BattleType.MATCH_RANK);
            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchingCallback(callback);
            SingletonMonoBehaviour<PhotonManager>.Instance.StartRankedQueue();
            yield break;
        }

        /// <summary>
        /// Stops the ranked queue and drops the Photon connection before reporting back. The next
        /// match start reconnects through _SetupPhoton.
        /// </summary>
        public IEnumerator CancelRankMatchBattleMatching(System.Action callback)
        {
            SingletonMonoBehaviour<PhotonManager>.Instance.StopRankedQueue();
            PhotonNetwork.Disconnect();
            if (callback != null) callback();
            yield break;
        }

        public IEnumerator GetPlayingFriend(GetPlayingFriendCallback callback)
        {
            yield return StartCoroutine(_SetupPhoton());

            var rooms          = PhotonNetwork.GetRoomList();
            var friends        = new List<UserFriendModel>(SingletonMonoBehaviour<UserDataRepository>.Instance.friends);
            var myPid          = SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId;

            var playingFriends = new List<UserFriendModel>();
            var inviteFriendPlayerIds = new List<string>();

            foreach (var room in rooms)
            {
                var playerIds = GetPlayerIdsByRoomName(room.Name);
      
                // When a room's name includes this player, the other id in it is recorded as an
                // inviting player.
                if(IsTakePlace(playerIds, myPid))
                {
                    var enemyPid = GetEnemyPid(playerIds, myPid);
                    if(enemyPid != string.Empty)
                    {
                        inviteFriendPlayerIds.Add(enemyPid);
                    }
                }            
            
                // Only rooms with two players count as playing. Each id found in the friend list
                // is added, so a friend in several full rooms appears once per room.
                if (room.PlayerCount == 2)
                {
                    foreach (string id in playerIds)
                    {
                        //フレンド一覧にいるIDですか？
                        var friendData = friends.Find(model => model.PlayerId == id);

                        if (friendData != null)
                        {
                            playingFriends.Add(friendData);
                        }
                    }            
                }               
            }

            // The callback runs once after all rooms are scanned, and both arrays may be empty.
            if (callback != null) callback(playingFriends.ToArray(), inviteFriendPlayerIds.ToArray());

            yield break;
        }

        public IEnumerator CreateFriendMatchBattleRoom(string friendId, MatchingCallback callback)
        {
            yield return StartCoroutine(_SetupPhoton());

            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchType(global::BattleType.MATCH_FRIEND);
            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchingCallback(callback);
            // The creator and the receiver join the same key, because GetFriendMatchRoomKey orders
            // the ids; ReceiveFriendMatchBattle does exactly the same steps.
            SingletonMonoBehaviour<PhotonManager>.Instance.JoinFriendRoom(GetFriendMatchRoomKey(friendId), null);
            yield break;
        }

        public IEnumerator ReceiveFriendMatchBattle(string friendId, MatchingCallback callback)
        {
            yield return StartCoroutine(_SetupPhoton());

            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchType(global::BattleType.MATCH_FRIEND);
            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchingCallback(callback);
            SingletonMonoBehaviour<PhotonManager>.Instance.JoinFriendRoom(GetFriendMatchRoomKey(friendId), null);
            yield break;
        }

        public IEnumerator CancelFriendMatchBattleMatching(Action callback)
        {   
            PhotonNetwork.Disconnect();
            if (callback != null) callback();
            yield break;
        }

        /// <summary>
        /// Reports Invalid when a listed room already has exactly this name, and Valid otherwise.
        /// </summary>
        public IEnumerator CheckValidRoomId(string roomId, CheckRoomIdCallback callback)
        {
            yield return StartCoroutine(_SetupPhoton());

            var rooms = PhotonNetwork.GetRoomList();

            foreach (var room in rooms)
            {
                // すでに使われているルームIDはNG
                if (room.Name == roomId)
                {
                    if (callback != null) callback(ResultRoomId.Invalid);
                    yield break;
                }
            }

            if (callback != null) callback(ResultRoomId.Valid);
            yield break;
        }

        public IEnumerator CreateRoomMatchBattleRoom(string roomId, MatchingCallback callback)
        {
            yield return StartCoroutine(_SetupPhoton());

            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchType(global::BattleType.MATCH_ROOM);
            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchingCallback(callback);
            // Room matches use the chosen room id as the Photon room name as it stands, not in the
            // friend_ form.
            SingletonMonoBehaviour<PhotonManager>.Instance.JoinFriendRoom(roomId.ToString(), null);
            yield break;
        }

        public IEnumerator ReceiveRoomMatchBattle(string roomId, MatchingCallback callback)
        {
            yield return StartCoroutine(_SetupPhoton());

            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchType(global::BattleType.MATCH_ROOM);
            SingletonMonoBehaviour<PhotonManager>.Instance.SetMatchingCallback(callback);
            SingletonMonoBehaviour<PhotonManager>.Instance.JoinFriendRoom(roomId.ToString(), null);
            yield break;
        }

        public IEnumerator CancelRoomMatchBattleMatching(Action callback)
        {
            // Disconnects from Photon without touching the ranked queue.
            PhotonNetwork.Disconnect();
            if (callback != null) callback();
            yield break;
        }
    }
}
