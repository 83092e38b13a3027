// Stand-in for the game's server API (part of the server stand-in): the main story's quests and their start
// tokens, computed from the master quests and the player's progress.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class Player
    {
        public Dictionary<int, int> QuestStates = new Dictionary<int, int>(); // quest id -> state (2 cleared)
        public Dictionary<int, int> StoryTokens = new Dictionary<int, int>(); // token -> quest id
    }

    public sealed partial class GameServer
    {
        int lastToken;

        void AddStoryRoutes()
        {
            Route("GET", "story/main", r => new JObject { ["story"] = new JArray(Masters["master_quests"].Select(q => new JObject
            {
                ["quest_id"] = q["id"], ["state"] = r.Player.QuestStates.GetValueOrDefault((int)q["id"]), ["img_path"] = q["img_path"],
            })) });
            Route("GET", "story/start/main/{id}", r =>
            {
                var id = int.Parse(r.Params["id"]);
                if (!Masters["master_quests"].Any(q => (int)q["id"] == id)) throw new ApiError(404, "Unknown quest.");
                var token = ++lastToken;
                r.Player.StoryTokens[token] = id;
                return new JObject { ["story"] = new JObject { ["token"] = token } };
            });
        }
    }
}
