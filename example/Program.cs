using System;
using System.IO;
using System.Net;
using UnityEngine;

/// <summary>
/// The start. It plays the engine's part: starts the game server stand-in on this machine, points
/// the client's HTTP at it (as its proxy), builds the Title scene and runs the frame loop, acting
/// for the player only through taps.
/// </summary>
public static class Program
{
    public static string Root => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

    /// <summary>Starts the server stand-in (or keeps the one given), the engine host and the Title scene, on an empty data folder.</summary>
    public static GameServerStandIn.GameServer Boot(string persistentDataPath, GameServerStandIn.GameServer server = null)
    {
        EngineHost.Reset();
        PhotonCloud.Reset();
        if (Directory.Exists(persistentDataPath)) Directory.Delete(persistentDataPath, true);
        EngineHost.PersistentDataPath = persistentDataPath;
        EngineHost.ResourcesPath = Path.Combine(Root, "Resources");
        if (server == null)
        {
            server = new GameServerStandIn.GameServer();
            server.Start();
        }
        System.Net.Http.HttpClient.DefaultProxy = new WebProxy(server.Url);
        BestHTTP.HTTPRequest.PlainHttpHosts.Add(GameServerStandIn.GameServer.NewsHost); // the news host's stand-in is the server, over http
        Scenes.RegisterAll();
        EngineHost.LoadScene("Title");
        return server;
    }

    public static int Main(string[] args)
    {
        EngineHost.LogToConsole = args.Length > 0 && args[0] == "--log";
        using (var server = Boot(Path.Combine(Path.GetTempPath(), "card-battle-example")))
        {
            Console.WriteLine("== A new player");
            Journey.NewPlayer("ミナト", Console.WriteLine);
            Journey.Tutorial(Console.WriteLine);
            Journey.Restart(Console.WriteLine);
        }
        return 0;
    }
}
