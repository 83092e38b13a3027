// Stand-in for the game's server API (part of the server stand-in): the Home page's summary, computed from the
// player's state. Presents, friend calls, missions and banners are not held by the stand-in yet, so none are counted.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        void AddHomeRoutes()
        {
            Route("GET", "home", r =>
            {
                var p = r.Player;
                return new JObject { ["home"] = new JObject
                {
                    ["unopen_presents"] = 0, ["friend_call"] = 0,
                    ["solo_new_stories"] = new JArray(Masters["master_quests"].Select(q => (int)q["id"]).Where(id => !p.QuestStates.ContainsKey(id))),
                    ["partner_new_stories"] = new JArray(), ["new_mission"] = new JArray(), ["reward_mission"] = new JArray(), ["banner"] = new JArray(),
                } };
            });
        }
    }
}
