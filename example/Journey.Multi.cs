using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Journey
{
    /// <summary>A new player past the tutorial (step 10) with the given exp: from Title to the Home page, the news closed.</summary>
    public static GameServerStandIn.Player ToHome(GameServerStandIn.GameServer server, int exp, Action<string> log)
    {
        NewPlayer("ユウ", log);
        var player = server.Players[PlayerPrefs.GetString("prefix_playerprefs_uuid")];
        player.Exp = exp;
        HomeAtStep10(server, log, false);
        CloseNewsPopup();
        return player;
    }

    /// <summary>Title again, a tap, then the Home page, the news closed.</summary>
    public static GameServerStandIn.Player Relogin(GameServerStandIn.Player player, Action<string> log)
    {
        TitleToHome(log);
        CloseNewsPopup();
        return player;
    }

    /// <summary>Home's multi button, then the multiplayer hub.</summary>
    public static MultiTopPage ToMultiTop()
    {
        Player.Tap(Player.Wait<HomePage>(), "_multi");
        return Player.Wait<MultiTopPage>();
    }

    /// <summary>The footer's back button.</summary>
    public static void Back() => Player.Tap(Player.Find<FooterParts>(), "_back");

    /// <summary>Taps a button held in a UI_ButtonWithHelp field (the hub's and the friend top's menu buttons).</summary>
    public static void TapMenu(Component page, string field) => Player.Tap((UI_ButtonWithHelp)Scenes.Get(page, field), "_button");
}

/// <summary>The other side of a match: a second Photon peer and its player on the server, driven by a test.</summary>
public class Rival
{
    public readonly GameServerStandIn.Player Player;
    public readonly PhotonPeerStandIn Peer = new PhotonPeerStandIn();

    public Rival(GameServerStandIn.GameServer server, string name)
    {
        Player = server.AddPlayer(name, 1000);
        Peer.Connect();
    }

    /// <summary>From now on, as the peer's PhotonManager does in a battle: every ping is answered with its pong.</summary>
    public void AnswerPings() => Peer.RpcReceived += m =>
    {
        var text = (string)m.Args[0];
        if (text.EndsWith("Ping")) Send(text.Replace("Ping", "Pong"));
    };

    /// <summary>A request of the rival's own client to the game server, as that player (logged in first).</summary>
    public Newtonsoft.Json.Linq.JObject Call(string path)
    {
        if (Player.SessionId == null) Get("auth/" + Player.Uuid);
        return Get(path);
    }

    Newtonsoft.Json.Linq.JObject Get(string path)
    {
        using var http = new System.Net.Http.HttpClient();
        var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, Configs.URI + "/" + path);
        if (Player.SessionId != null) request.Headers.Add("X-Session-Id", Player.SessionId);
        return Newtonsoft.Json.Linq.JObject.Parse(http.Send(request).Content.ReadAsStringAsync().Result);
    }

    public void Send(string text) => Peer.RPC("MessageRPC", PhotonTargets.Others, text);

    public IEnumerable<string> Messages => Peer.Received.Select(m => (string)m.Args[0]);

    /// <summary>Runs frames until a message starting with the command arrives, and returns it.</summary>
    public string Await(string command)
    {
        global::Player.Until(() => Messages.Any(m => m.Split('_')[0] == command), command + " from the game client");
        return Messages.Last(m => m.Split('_')[0] == command);
    }
}
