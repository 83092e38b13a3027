// Stand-in for the game's server API (part of the server stand-in): a minimal battle create and start for the
// player-versus-player matches (types 11, 12, 13), kept in GameServer.Battles, until the battle endpoints of the
// Battle scene are joined. The battle itself (its board, commands and winner) is not played here.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        int lastBattle;

        void AddMultiBattleRoutes()
        {
            Route("GET", "battle/create/{type}/{target}", r => BattleReply(CreateBattle(r.Player, int.Parse(r.Params["type"]), r.Params["target"], 0).Id));
            Route("GET", "battle/create/{type}/{target}/{event}", r => BattleReply(CreateBattle(r.Player, int.Parse(r.Params["type"]), r.Params["target"], Event(r).Id).Id));
            Route("GET", "battle/{id}", r =>
            {
                var b = Battles.GetValueOrDefault(r.Params["id"]);
                if (b == null || !b.PlayerIds.Contains(r.Player.PlayerId)) throw new ApiError(404, "Unknown battle.");
                return BattleReply(b.Id);
            });
        }

        // A battle between the player and the one of the target player id; a friend match answers the calls between them.
        public MultiBattle CreateBattle(Player p, int type, string target, int eventId)
        {
            var other = ByPlayerId(target);
            if (type < 11 || type > 13 || other == null || other == p) throw new ApiError(400, "Invalid battle target.");
            var b = new MultiBattle { Id = (++lastBattle).ToString(), Type = type, EventId = eventId, PlayerIds = new[] { p.PlayerId, other.PlayerId } };
            Battles[b.Id] = b;
            if (type == 13) { p.FriendCalls.Remove(other.PlayerId); other.FriendCalls.Remove(p.PlayerId); }
            return b;
        }

        static JObject BattleReply(string id) => new JObject { ["battle"] = new JObject { ["current"] = new JObject { ["battle_id"] = id } } };
    }
}
