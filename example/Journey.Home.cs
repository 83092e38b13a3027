using System;
using UnityEngine;

public static partial class Journey
{
    /// <summary>A new player past the tutorial (step 10): Title again, the download, loading, then the Home page.</summary>
    public static HomePage ReachHome(GameServerStandIn.GameServer server, Action<string> log)
    {
        NewPlayer("ハルカ", log);
        server.Players[PlayerPrefs.GetString("prefix_playerprefs_uuid")].Tutorial = 10;
        EngineHost.LoadScene("Title");
        Player.Tap(Player.Wait<TitlePage>(), "_panel");
        Player.Tap(Player.Wait<ConfirmDialog>(), "_submit");
        Player.Until(() => EngineHost.ActiveScene == "Home", "the Home scene");
        var home = Player.Wait<HomePage>();
        log("Home page shown");
        return home;
    }
}
