// Stand-in for the Photon Cloud servers, which are not reachable here: an in-process store of rooms
// and a message queue run once per frame of the engine stand-in's loop. The game client is the local
// peer behind PhotonNetwork; a host or test adds other players with PhotonPeerStandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PhotonCloud
{
    internal static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    static List<Action> queue = new List<Action>();
    static bool listChanged;
    static PhotonPump pump;

    public static IEnumerable<Room> Rooms => rooms.Values;

    // Forgets all rooms and queued messages and disconnects the game client without callbacks.
    public static void Reset()
    {
        PhotonNetwork.Local.Reset();
        rooms.Clear();
        queue.Clear();
        listChanged = false;
    }

    internal static void Post(Action action)
    {
        if (pump == null)
        {
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            pump = go.AddComponent<PhotonPump>();
        }
        queue.Add(action);
    }

    internal static void Pump()
    {
        var batch = queue;
        queue = new List<Action>();
        foreach (var action in batch) action();
        if (listChanged)
        {
            listChanged = false;
            PhotonNetwork.RoomListUpdated();
        }
    }

    internal static void MarkListChanged()
    {
        listChanged = true;
        if (pump == null) Post(() => { });
    }

    // The lobby lists visible rooms that can be joined.
    internal static RoomInfo[] ListRooms() =>
        rooms.Values.Where(r => r.IsVisible && r.IsOpen && !r.IsFull).Select(r => new RoomInfo(r)).ToArray();

    internal static string ErrorText(short code)
    {
        switch (code)
        {
            case 32766: return "A game with the specified id already exist.";
            case 32765: return "Game full";
            case 32764: return "Game closed";
            default: return "Game does not exist";
        }
    }
}

internal class PhotonPump : MonoBehaviour
{
    void Update() => PhotonCloud.Pump();
}

public class PhotonRpc
{
    public string Method;
    public object[] Args;
    public int SenderActorId;
}

// A player of the cloud. The game client is PhotonNetwork's own instance; other instances are created
// by a host or test, act at once when called, and collect the RPCs sent to them.
public class PhotonPeerStandIn
{
    static int nextActorId;

    readonly bool local;
    internal bool connecting, connected, ready, inLobby;
    internal int session;
    internal RoomInfo[] roomList = new RoomInfo[0];

    public int ActorId { get; } = ++nextActorId;
    public Room Room { get; private set; }
    public bool Connected => connected;
    public bool IsMasterClient => Room != null && Room.Master == this;
    public readonly List<PhotonRpc> Received = new List<PhotonRpc>();
    public event Action<PhotonRpc> RpcReceived;

    public PhotonPeerStandIn() { }

    internal PhotonPeerStandIn(bool local) { this.local = local; }

    public void Connect() => connected = ready = inLobby = true;

    public void Disconnect() => Reset();

    public bool CreateRoom(string name, RoomOptions options) => TryCreate(name, options) == 0;

    public bool JoinRoom(string name) => TryJoin(name) == 0;

    public void LeaveRoom() => Leave();

    public RoomInfo[] GetRoomList() => PhotonCloud.ListRooms();

    public void RPC(string method, PhotonTargets targets, params object[] args) => SendRpc(method, targets, args ?? new object[0]);

    internal void Reset()
    {
        Leave();
        connecting = connected = ready = inLobby = false;
        roomList = new RoomInfo[0];
        session++;
    }

    // 0 on success, a Photon error code when the server refuses, -1 when the client can't ask.
    internal short TryCreate(string name, RoomOptions options)
    {
        if (!ready || Room != null) return -1;
        name = name ?? Guid.NewGuid().ToString();
        if (PhotonCloud.rooms.ContainsKey(name)) return 32766;
        var room = new Room(name, options);
        PhotonCloud.rooms[name] = room;
        Enter(room);
        return 0;
    }

    internal short TryJoin(string name)
    {
        if (!ready || Room != null) return -1;
        if (name == null || !PhotonCloud.rooms.TryGetValue(name, out var room)) return 32758;
        if (!room.IsOpen) return 32764;
        if (room.IsFull) return 32765;
        Enter(room);
        return 0;
    }

    void Enter(Room room)
    {
        room.members.Add(this);
        Room = room;
        inLobby = false;
        PhotonCloud.MarkListChanged();
    }

    internal bool Leave()
    {
        if (Room == null) return false;
        Room.members.Remove(this);
        if (Room.members.Count == 0) PhotonCloud.rooms.Remove(Room.Name);
        Room = null;
        inLobby = !local && connected;
        PhotonCloud.MarkListChanged();
        return true;
    }

    internal void SendRpc(string method, PhotonTargets targets, object[] args)
    {
        var room = Room;
        if (room == null)
        {
            Debug.LogWarning("RPC \"" + method + "\" not sent: RPCs can only be sent in rooms.");
            return;
        }
        var rpc = new PhotonRpc { Method = method, Args = args, SenderActorId = ActorId };
        foreach (var member in room.members.ToArray())
        {
            if (targets == PhotonTargets.Others && member == this) continue;
            if (targets == PhotonTargets.MasterClient && member != room.Master) continue;
            PhotonCloud.Post(() => { if (member.Room == room) member.Receive(rpc); });
        }
    }

    void Receive(PhotonRpc rpc)
    {
        if (local)
        {
            PhotonView.Execute(rpc.Method, rpc.Args);
            return;
        }
        Received.Add(rpc);
        RpcReceived?.Invoke(rpc);
    }
}
