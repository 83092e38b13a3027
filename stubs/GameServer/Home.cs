// Stand-in for the game's server API (part of the server stand-in): the home hub's badges, from the present box and
// the missions (new ones and those with a reward waiting); no banners, stories or friend calls here.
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
                var missions = Missions(r.Player);
                JArray Ids(int state) => new JArray(missions.Where(m => (int)m["state"] == state).Select(m => m["mission_id"]));
                return new JObject { ["home"] = new JObject
                {
                    ["unopen_presents"] = PresentsOf(r.Player).Count(x => (int)x["state"] == 1), ["friend_call"] = 0,
                    ["solo_new_stories"] = new JArray(), ["partner_new_stories"] = new JArray(),
                    ["new_mission"] = Ids(1), ["reward_mission"] = Ids(3), ["banner"] = new JArray(),
                } };
            });
        }
    }
}
