using System;
using UnityEngine;

public static partial class Journey
{
    /// <summary>A new player taken through the tutorial's start and download, then, past the tutorial (step 10), to the Home page.</summary>
    public static HomePage HomeAtStep10(GameServerStandIn.GameServer server, Action<string> log, bool newPlayer = true)
    {
        if (newPlayer) NewPlayer("ミナト", log);
        // The tutorial's story, battle and window would move the player on; the stand-in's state stands in for them.
        server.Players[PlayerPrefs.GetString("prefix_playerprefs_uuid")].Tutorial = 4;
        EngineHost.LoadScene("Title");
        Download(log);
        server.Players[PlayerPrefs.GetString("prefix_playerprefs_uuid")].Tutorial = 10;
        return TitleToHome(log);
    }

    /// <summary>A new player past the tutorial (step 10) on the Home page, the news closed.</summary>
    public static HomePage ReachHome(GameServerStandIn.GameServer server, Action<string> log)
    {
        var home = HomeAtStep10(server, log);
        CloseNewsPopup();
        return home;
    }

    /// <summary>The Title scene again (as after a return to title), a tap, loading, then the Home page.</summary>
    public static HomePage TitleToHome(Action<string> log)
    {
        EngineHost.LoadScene("Title");
        Player.Tap(Player.Wait<TitlePage>(), "_panel");
        Player.Until(() => EngineHost.ActiveScene == "Home", "the Home scene");
        var home = Player.Wait<HomePage>();
        log("Home page shown, tutorial step " + UserDataRepository.Instance.common.Tutorial);
        return home;
    }

    /// <summary>Waits for Home's news check; when its rules open the news, the player closes it.</summary>
    public static void CloseNewsPopup()
    {
        Player.Until(() => PlayerPrefs.HasKey("LastNewsList"), "the news check");
        EngineHost.Step();
        if (Player.Find<NotificationDialog>() != null) Player.Tap(Player.Wait<NotificationDialog>(), "_cancel");
        Player.Wait<HomePage>();
    }
}
