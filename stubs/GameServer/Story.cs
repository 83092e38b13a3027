// Stand-in for the game's server API (part of the server stand-in): the main and partner stories' quests, their
// start tokens and progress, computed from the master quests and the player's progress. A story with a battle
// gets its CPU battle at progress 1; a win (3) or a story-only end (4) clears the quest and adds its experience,
// once a token.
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
        public Dictionary<int, int> PartnerQuestStates = new Dictionary<int, int>();
        public Dictionary<int, int> PartnerStoryTokens = new Dictionary<int, int>();
        public HashSet<int> FinishedTokens = new HashSet<int>(); // a story is cleared once a token (a win, then its end scenario)
    }

    public sealed partial class GameServer
    {
        int lastToken;

        void AddStoryRoutes()
        {
            Route("GET", "story/main", r => new JObject { ["story"] = Quests("master_quests", r.Player.QuestStates) });
            Route("GET", "story/partner", r => new JObject
            {
                ["story"] = Quests("master_partner_quests", r.Player.PartnerQuestStates),
                ["partners"] = new JArray(Masters["master_partners"].Select(p => new JObject { ["partner_id"] = p["id"], ["status"] = 1 })),
            });
            Route("GET", "story/start/main/{id}", r => StartStory(r, "master_quests", r.Player.StoryTokens));
            Route("GET", "story/start/partner/{id}", r => StartStory(r, "master_partner_quests", r.Player.PartnerStoryTokens));
            Route("GET", "story/progress/{token}/{p}", StoryProgress);
        }

        JArray Quests(string table, Dictionary<int, int> states) => new JArray(Masters[table].Select(q => new JObject
        {
            ["quest_id"] = q["id"], ["state"] = states.GetValueOrDefault((int)q["id"]), ["img_path"] = q["img_path"],
        }));

        JObject StartStory(Request r, string table, Dictionary<int, int> tokens)
        {
            var id = int.Parse(r.Params["id"]);
            if (!Masters[table].Any(q => (int)q["id"] == id)) throw new ApiError(404, "Unknown quest.");
            var token = ++lastToken;
            tokens[token] = id;
            return new JObject { ["story"] = new JObject { ["token"] = token } };
        }

        // p: 1 the story's battle starts, 2 lost, 3 won, 4 a story with no battle ended.
        JObject StoryProgress(Request r)
        {
            var player = r.Player;
            var token = int.TryParse(r.Params["token"], out var t) ? t : 0;
            var partner = player.PartnerStoryTokens.ContainsKey(token);
            if (!partner && !player.StoryTokens.ContainsKey(token)) throw new ApiError(404, "Unknown story token.");
            var id = partner ? player.PartnerStoryTokens[token] : player.StoryTokens[token];
            var quest = Masters[partner ? "master_partner_quests" : "master_quests"].First(q => (int)q["id"] == id);
            var p = int.Parse(r.Params["p"]);
            if (p == 1)
            {
                // type 22 partner story, 24 the tutorial's (before step 4), else 21
                var battle = CreateBattle(player, partner ? 22 : player.Tutorial < 4 ? 24 : 21, id.ToString(), (string)quest["enemy_name"]);
                StartBattle(battle);
                player.StoryBattles[token] = battle.Id;
                return new JObject { ["story"] = new JObject { ["battle_id"] = battle.Id.ToString() } };
            }
            if (p < 2 || p > 4) throw new ApiError(400, "Invalid progress.");
            var battleId = player.StoryBattles.GetValueOrDefault(token);
            var result = ExpResult(player, p == 2 || !player.FinishedTokens.Add(token) ? 0 : (int)quest["exp"]);
            if (p != 2) (partner ? player.PartnerQuestStates : player.QuestStates)[id] = 2;
            result["clear_reward"] = new JArray();
            return new JObject { ["story"] = new JObject { ["battle_id"] = battleId, ["result"] = result } };
        }

        // Adds experience; the result carries the levels before and after, with the rewards of the levels gained.
        JObject ExpResult(Player player, int exp)
        {
            var levels = Masters["master_user_levels"];
            int Level(int e) => levels.Where(l => (int)l["total_exp"] <= e).Select(l => (int)l["level"]).DefaultIfEmpty(1).Max();
            int beforeExp = player.Exp, before = Level(beforeExp);
            player.Exp += exp;
            var after = Level(player.Exp);
            foreach (var l in levels.Where(l => (int)l["level"] > before && (int)l["level"] <= after && (int)l["item_type"] != 0))
                player.Currencies[(int)l["item_type"]] = player.Currencies.GetValueOrDefault((int)l["item_type"]) + (int)l["num"];
            return new JObject
            {
                ["before_level"] = before, ["before_exp"] = beforeExp, ["after_level"] = after, ["after_exp"] = player.Exp,
                ["level_up_reward"] = new JArray(levels.Where(l => (int)l["level"] > before && (int)l["level"] <= after && (int)l["item_type"] != 0)
                    .Select(l => new JObject { ["item_type"] = l["item_type"], ["item_id"] = l["item_id"], ["num"] = l["num"], ["text"] = l["item_name"] })),
            };
        }
    }
}
