// Stand-in for the game's server API (part of the server stand-in): the home screen's counts, minimal, until the
// home hub's own endpoint is joined; friend_call counts the friend calls the player has not answered.
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        void AddHomeRoutes()
        {
            Route("GET", "home", r => new JObject { ["home"] = new JObject
            {
                ["unopen_presents"] = 0, ["friend_call"] = r.Player.FriendCalls.Count, ["solo_new_stories"] = new JArray(),
                ["partner_new_stories"] = new JArray(), ["new_mission"] = new JArray(), ["reward_mission"] = new JArray(), ["banner"] = new JArray(),
            } });
        }
    }
}
