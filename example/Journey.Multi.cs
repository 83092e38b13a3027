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

    public void Send(string text) => Peer.RPC("MessageRPC", PhotonTargets.Others, text);

    public IEnumerable<string> Messages => Peer.Received.Select(m => (string)m.Args[0]);

    /// <summary>Runs frames until a message starting with the command arrives, and returns it.</summary>
    public string Await(string command)
    {
        global::Player.Until(() => Messages.Any(m => m.Split('_')[0] == command), command + " from the game client");
        return Messages.Last(m => m.Split('_')[0] == command);
    }
}
