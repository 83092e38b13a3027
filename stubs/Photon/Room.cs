// Stand-in for Photon PUN classic's room types (RoomInfo, Room, RoomOptions, TypedLobby) and
// ExitGames' Hashtable, which are not available here: rooms live in the in-process PhotonCloud.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Reading a missing key through the indexer throws here, as Dictionary does, unlike ExitGames'
    /// Hashtable, which gives null.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
    }
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
    public string Name = "";
    public bool IsDefault => string.IsNullOrEmpty(Name);
}

public class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    public byte MaxPlayers;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

// What the lobby lists: a snapshot holding only the properties named for the lobby.
public class RoomInfo
{
    protected bool isOpen;

    public string Name { get; protected set; }
    public string name => Name;
    public int PlayerCount { get; protected set; }
    public byte MaxPlayers { get; protected set; }
    public bool IsOpen => isOpen;
    public bool IsVisible { get; protected set; }
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; protected set; } = new ExitGames.Client.Photon.Hashtable();

    protected RoomInfo() { }

    internal RoomInfo(Room room)
    {
        Name = room.Name;
        PlayerCount = room.PlayerCount;
        MaxPlayers = room.MaxPlayers;
        isOpen = room.IsOpen;
        IsVisible = room.IsVisible;
        foreach (var key in room.lobbyProperties)
            if (room.CustomProperties.TryGetValue(key, out var value)) CustomProperties[key] = value;
    }
}

// The room itself, shared by all its members in process.
public class Room : RoomInfo
{
    internal readonly List<PhotonPeerStandIn> members = new List<PhotonPeerStandIn>();
    internal readonly string[] lobbyProperties;

    internal Room(string roomName, RoomOptions options)
    {
        options = options ?? new RoomOptions();
        Name = roomName;
        MaxPlayers = options.MaxPlayers;
        isOpen = options.IsOpen;
        IsVisible = options.IsVisible;
        if (options.CustomRoomProperties != null)
            foreach (var pair in options.CustomRoomProperties) CustomProperties[pair.Key] = pair.Value;
        lobbyProperties = options.CustomRoomPropertiesForLobby ?? new string[0];
    }

    public new int PlayerCount => members.Count;

    public new bool IsOpen
    {
        get => isOpen;
        set { isOpen = value; PhotonCloud.MarkListChanged(); }
    }

    internal PhotonPeerStandIn Master => members.Count > 0 ? members[0] : null;
    internal bool IsFull => MaxPlayers > 0 && members.Count >= MaxPlayers;
}
