// Stand-in for Photon PUN classic (PhotonNetwork), which is not available here: the game client is the
// local peer of an in-process cloud (PhotonCloud); operations complete on the engine stand-in's next
// frame and PUN's callbacks are sent to the scene's MonoBehaviours by name.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public enum ServerConnection { MasterServer, GameServer, NameServer }

public enum PhotonTargets { All, Others, MasterClient }

public class ServerSettings
{
    public string AppID = "";
}

public static class SceneManagerHelper
{
    public static string ActiveSceneName => SceneManager.GetActiveScene().name;
}

public static class PhotonNetwork
{
    internal static readonly PhotonPeerStandIn Local = new PhotonPeerStandIn(true);

    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;
    public static bool autoJoinLobby = true;
    public static bool automaticallySyncScene;

    public static bool connected => Local.connected;
    public static bool connectedAndReady => Local.ready;
    public static bool insideLobby => Local.inLobby;
    public static bool isMasterClient => Local.IsMasterClient;
    public static Room room => Local.Room;
    public static TypedLobby lobby => TypedLobby.Default;
    public static ServerConnection Server => Local.Room != null ? ServerConnection.GameServer : ServerConnection.MasterServer;

    public static RoomInfo[] GetRoomList() => Local.roomList;

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (Local.connected || Local.connecting)
        {
            Debug.LogWarning("ConnectUsingSettings() failed: already connected or connecting.");
            return false;
        }
        Log("ConnectUsingSettings " + gameVersion);
        Local.connecting = true;
        // No server is contacted and the AppID is never read: the client counts as connected one
        // frame later, and as ready, with the lobby callback, on the frame after that.
        Post(() =>
        {
            Local.connected = true;
            Post(() =>
            {
                Local.connecting = false;
                Local.ready = true;
                ReturnToMaster();
            });
        });
        return true;
    }

    /// <summary>
    /// typedLobby is ignored. The request is accepted while still connecting and checked only on
    /// the next frame, whereas PUN refuses CreateRoom at once unless the client is connected and
    /// ready on the master server.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!Local.connected && !Local.connecting)
        {
            Debug.LogError("CreateRoom failed: not connected.");
            return false;
        }
        Log("CreateRoom " + roomName);
        Post(() =>
        {
            short code = Local.TryCreate(roomName, roomOptions);
            if (code == 0)
            {
                SendMonoMessage("OnCreatedRoom");
                SendMonoMessage("OnJoinedRoom");
            }
            else if (code > 0) SendMonoMessage("OnPhotonCreateRoomFailed", code, PhotonCloud.ErrorText(code));
            else Debug.LogError("CreateRoom failed: client is not ready or already in a room.");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!Local.connected && !Local.connecting)
        {
            Debug.LogError("JoinRoom failed: not connected.");
            return false;
        }
        Log("JoinRoom " + roomName);
        Post(() =>
        {
            short code = Local.TryJoin(roomName);
            if (code == 0) SendMonoMessage("OnJoinedRoom");
            else if (code > 0) SendMonoMessage("OnPhotonJoinRoomFailed", code, PhotonCloud.ErrorText(code));
            else Debug.LogError("JoinRoom failed: client is not ready or already in a room.");
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (Local.Room == null)
        {
            Debug.LogWarning("LeaveRoom() called while not in a room.");
            return false;
        }
        Log("LeaveRoom");
        Post(() =>
        {
            if (!Local.Leave()) return;
            SendMonoMessage("OnLeftRoom");
            ReturnToMaster();
        });
        return true;
    }

    public static void Disconnect()
    {
        bool was = Local.connected || Local.connecting;
        Log("Disconnect");
        Local.Reset();
        if (was) PhotonCloud.Post(() => SendMonoMessage("OnDisconnectedFromPhoton"));
    }

    // Runs an action on the next frame unless the client disconnected in between.
    static void Post(Action action)
    {
        int session = Local.session;
        PhotonCloud.Post(() => { if (Local.session == session) action(); });
    }

    static void ReturnToMaster()
    {
        if (autoJoinLobby)
        {
            Local.inLobby = true;
            PhotonCloud.MarkListChanged();
            SendMonoMessage("OnJoinedLobby");
        }
        else SendMonoMessage("OnConnectedToMaster");
    }

    internal static void RoomListUpdated()
    {
        if (!Local.inLobby) return;
        Local.roomList = PhotonCloud.ListRooms();
        SendMonoMessage("OnReceivedRoomListUpdate");
    }

    static void Log(string text)
    {
        if (logLevel == PhotonLogLevel.Full) Debug.Log("[Photon] " + text);
    }

    // PUN sends its callbacks with SendMessage: one argument is passed as is, several as an object[].
    internal static void SendMonoMessage(string method, params object[] args)
    {
        object arg = args.Length == 1 ? args[0] : args;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            for (var t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                MethodInfo found = null;
                foreach (var mi in t.GetMethods(flags))
                    if (mi.Name == method && mi.GetParameters().Length <= 1) { found = mi; break; }
                if (found == null) continue;
                Invoke(found, mb, found.GetParameters().Length == 0 ? null : new[] { arg });
                break;
            }
        }
    }

    internal static void Invoke(MethodInfo method, object target, object[] args)
    {
        try { method.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
    }
}
