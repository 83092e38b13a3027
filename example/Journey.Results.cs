using System;
using System.Linq;

public static partial class Journey
{
    /// <summary>
    /// Home → multi → rank match: a rival peer joins the client's room; the client, the master, creates the battle and
    /// both go to the Battle scene, where the rival answers the battle's pings.
    /// </summary>
    public static Rival RankMatch(GameServerStandIn.GameServer server, Action<string> log)
    {
        TapMenu(ToMultiTop(), "_rank");
        Player.Tap(Player.Wait<MultiRankMatchPage>(), "_start");
        var rival = new Rival(server, "ライバル");
        Player.Until(() => rival.Peer.GetRoomList().Any(), "a ranked room");
        rival.Peer.JoinRoom(rival.Peer.GetRoomList().Single().Name);
        rival.AnswerPings();
        rival.Send("Prepare");
        rival.Await("Ready");
        rival.Send("Start_" + rival.Player.PlayerId);
        log(rival.Await("SceneChange"));
        return rival;
    }

    /// <summary>The result page's next button, once it is shown.</summary>
    public static void Next<T>() where T : PresenterBase
    {
        var page = Player.Wait<T>();
        var next = (UnityEngine.UI.Button)Scenes.Get(page, "_next");
        Player.Until(() => next.gameObject.activeInHierarchy, typeof(T).Name + "'s next button");
        Player.Tap(page, "_next");
    }
}
