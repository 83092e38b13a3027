// Stand-in for the game's server API (part of the server stand-in): the multiplayer hub and its event period, the
// rank match (status, reward tables from the master rankmatch tables, results), room and friend match records, and
// friends (follow, search, call), computed from the players' state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    // Wins and losses of one kind of match: "rank/{eventId}" (with its points), "room" or "friend".
    public class MultiRecord
    {
        public int Win, Lose, Streak, MaxStreak, Point;
    }

    public class MultiEvent
    {
        public int Id, Type = 1;
        public int StartRewards; // a campaign: each player's first rank matches of the event that give a start reward (10 gems)
        public int PlayRewards;  // a daily campaign: each player's first rank matches of the event each day that give a play reward (10 gems)
        public string Banner = "";
        public DateTime Start, End; // UTC
    }

    public partial class Player
    {
        public HashSet<string> Follows = new HashSet<string>();    // player ids this player follows
        public HashSet<string> FriendCalls = new HashSet<string>(); // player ids that called this player to a friend match
        public DateTime LastLogin = DateTime.UtcNow;
        public Dictionary<string, MultiRecord> Multi = new Dictionary<string, MultiRecord>();

        public MultiRecord Record(string kind) => Multi.TryGetValue(kind, out var r) ? r : Multi[kind] = new MultiRecord();
    }

    public sealed partial class GameServer
    {
        public List<MultiEvent> Events = new List<MultiEvent>
        {
            new MultiEvent { Id = 1, Banner = "banner/event_001.png", Start = DateTime.UtcNow.Date.AddDays(-1), End = DateTime.UtcNow.Date.AddDays(7) },
        };

        public Player ByPlayerId(string pid) => Players.Values.FirstOrDefault(p => p.PlayerId == pid);

        // Another player on the server (the other side of a match, or a friend), past the tutorial.
        public Player AddPlayer(string name, int exp)
        {
            var p = NewPlayer("peer");
            p.Name = name;
            p.Exp = exp;
            p.Tutorial = 10;
            return p;
        }

        void AddMultiRoutes()
        {
            // The events not yet over, the earliest first; user_data sums the rank matches.
            Route("GET", "multibattle/home", r => new JObject { ["multibattle"] = new JObject
            {
                ["schedule"] = new JArray(Events.Where(e => e.End > DateTime.UtcNow).OrderBy(e => e.Start).Select(e => new JObject
                {
                    ["event_id"] = e.Id, ["event_type"] = e.Type, ["banner_path"] = e.Banner,
                    ["start_date"] = e.Start.ToString("yyyy-MM-dd HH:mm:ss"), ["end_date"] = e.End.ToString("yyyy-MM-dd HH:mm:ss"),
                })),
                ["user_data"] = new JObject
                {
                    ["win"] = r.Player.Multi.Where(m => m.Key.StartsWith("rank/")).Sum(m => m.Value.Win),
                    ["max_winning_streak"] = r.Player.Multi.Where(m => m.Key.StartsWith("rank/")).Select(m => m.Value.MaxStreak).DefaultIfEmpty().Max(),
                },
            } });
            Route("GET", "multibattle/rankmatch/status/{event}", r => new JObject { ["multibattle"] = RankStatus(r.Player, Event(r).Id) });
            Route("GET", "multibattle/rankmatch/point_reward/{event}", r =>
            {
                var point = r.Player.Record("rank/" + Event(r).Id).Point;
                return new JObject { ["multibattle"] = new JArray(EventRows("master_rankmatch_point_reward", Event(r).Id).Select(x => new JObject
                {
                    ["point"] = x["point"], ["item_type"] = x["item_type"], ["item_id"] = x["item_id"], ["item_name"] = x["text"], ["num"] = x["num"],
                    ["is_get"] = point >= (int)x["point"],
                })) };
            });
            Route("GET", "multibattle/rankmatch/rank_reward/{event}", r => new JObject { ["multibattle"] = new JObject
            {
                ["title_reward"] = new JArray(EventRows("master_rankmatch_hierarchy_reward", Event(r).Id).Select(x => new JObject
                {
                    ["hierarchy_max"] = x["hierarchy_max"], ["hierarchy_min"] = x["hierarchy_min"],
                    ["item_type"] = x["item_type"], ["item_id"] = x["item_id"], ["item_name"] = x["text"], ["num"] = x["num"],
                })),
                ["ranking_reward"] = new JArray(EventRows("master_rankmatch_ranking_reward", Event(r).Id).Select(x => new JObject
                {
                    ["event_id"] = x["event_id"], ["ranking_max"] = x["ranking_max"], ["ranking_min"] = x["ranking_min"],
                    ["item_type"] = x["item_type"], ["item_id"] = x["item_id"], ["item_name"] = x["text"], ["num"] = x["num"],
                })),
                ["hierarchy_list"] = new JArray(EventRows("master_rankmatch_ranks", Event(r).Id).OrderByDescending(x => (int)x["hierarchy"]).Select(x => new JObject
                {
                    ["hierarchy"] = x["hierarchy"], ["title"] = x["title"], ["rank"] = x["rank"],
                })),
            } });
            Route("GET", "multibattle/rankmatch/battle_result/{event}/{battle}", RankMatchResult);
            Route("GET", "multibattle/roommatch/status/", r => new JObject { ["multibattle"] = Status(r.Player.Record("room")) });
            Route("GET", "multibattle/friendmatch/status/", r => new JObject { ["multibattle"] = Status(r.Player.Record("friend")) });
            Route("GET", "multibattle/roommatch/battle_result/{battle}", r => { Settle(r.Player, OverBattle(r, 12), "room"); return new JObject(); });
            Route("GET", "multibattle/friendmatch/battle_result/{battle}", r => { Settle(r.Player, OverBattle(r, 13), "friend"); return new JObject(); });

            Route("GET", "friends", r => new JObject { ["friends"] = new JArray(Players.Values
                .Where(o => o != r.Player && (r.Player.Follows.Contains(o.PlayerId) || o.Follows.Contains(r.Player.PlayerId)))
                .Select(o => FriendRow(r.Player, o))) });
            // An unknown id finds nobody: an empty list.
            Route("GET", "friends/search/{pid}", r => new JObject { ["friends"] = new JArray(Players.Values
                .Where(o => o != r.Player && o.PlayerId == r.Params["pid"]).Select(o => FriendRow(r.Player, o))) });
            // status 1 follows, any other value unfollows; the reply is the player's new row.
            Route("POST", "friends", r =>
            {
                var other = ByPlayerId(r.Form.GetValueOrDefault("player_id")) ?? throw new ApiError(404, "Unknown player.");
                if (r.Int("status") == 1) r.Player.Follows.Add(other.PlayerId); else r.Player.Follows.Remove(other.PlayerId);
                return new JObject { ["friends"] = new JArray(FriendRow(r.Player, other)) };
            });
            // The called friend sees the call (home friend_call) until a friend match between the two is created.
            Route("GET", "friends/call/{pid}", r =>
            {
                var other = ByPlayerId(r.Params["pid"]) ?? throw new ApiError(404, "Unknown player.");
                other.FriendCalls.Add(r.Player.PlayerId);
                return new JObject { ["friends"] = new JArray(FriendRow(r.Player, other)) };
            });
        }

        MultiEvent Event(Request r) => Events.FirstOrDefault(e => e.Id.ToString() == r.Params["event"]) ?? throw new ApiError(404, "Unknown event.");

        IEnumerable<JToken> EventRows(string table, int eventId) =>
            (Masters.GetValueOrDefault(table) ?? new JArray()).Where(x => (int)x["event_id"] == eventId);

        // The rank is the highest master rank whose point the player has reached; the ranking is the place by points.
        JObject RankStatus(Player p, int eventId)
        {
            var rec = p.Record("rank/" + eventId);
            var rank = EventRows("master_rankmatch_ranks", eventId).Where(x => (int)x["point"] <= rec.Point).OrderBy(x => (int)x["point"]).LastOrDefault();
            var status = Status(rec);
            status["point"] = rec.Point;
            status["title"] = rank?["title"] ?? "";
            status["rank"] = rank?["rank"] ?? "";
            status["ranking"] = 1 + Players.Values.Count(o => o.Record("rank/" + eventId).Point > rec.Point);
            status["banner"] = Events.FirstOrDefault(e => e.Id == eventId)?.Banner ?? "";
            return status;
        }

        static JObject Status(MultiRecord m) => new JObject
        {
            ["win"] = m.Win, ["lose"] = m.Lose, ["winning_streak"] = m.Streak, ["max_winning_streak"] = m.MaxStreak,
        };

        // The player's battle of that type, once it is over.
        BattleState OverBattle(Request r, int type)
        {
            var uid = Uid(r.Player);
            if (!int.TryParse(r.Params["battle"], out var id) || !Battles.TryGetValue(id, out var b) || b.Type != type
                || b.First.UserId != uid && b.After.UserId != uid) throw new ApiError(404, "Unknown battle.");
            if (!b.Over) throw new ApiError(400, "The battle is not over.");
            return b;
        }

        // Counts the battle once for the player: a win adds 30 points, a loss takes 10 (not below 0).
        bool Settle(Player p, BattleState b, string kind)
        {
            if (!b.Settled.Add(Uid(p))) return false;
            var m = p.Record(kind);
            var won = b.Winner == Uid(p);
            if (won) { m.Win++; m.Streak++; m.MaxStreak = Math.Max(m.MaxStreak, m.Streak); m.Point += 30; }
            else { m.Lose++; m.Streak = 0; m.Point = Math.Max(0, m.Point - 10); }
            return true;
        }

        // The rank-match result: status before and after (with the GOD ranks), the point rewards reached, and experience
        // (100 a win, 50 a loss) with the rewards of the levels gained, and the event's start and play rewards. Rewards in
        // a currency are credited.
        JObject RankMatchResult(Request r)
        {
            var p = r.Player;
            var ev = Event(r);
            var eventId = ev.Id;
            var b = OverBattle(r, 11);
            var before = RankStatus(p, eventId);
            var levels = Masters["master_user_levels"];
            int Level(int exp) => levels.Where(l => (int)l["total_exp"] <= exp).Select(l => (int)l["level"]).DefaultIfEmpty(1).Max();
            var beforeExp = p.Exp;
            var rewards = new JArray();
            var gained = new JArray();
            var start = new JArray();
            var play = new JArray();
            var rec = p.Record("rank/" + eventId);
            int PlayedToday() => p.Counts.GetValueOrDefault(Today + ":rank/" + eventId);
            if (Settle(p, b, "rank/" + eventId))
            {
                p.Exp += b.Winner == Uid(p) ? 100 : 50;
                Count(p, "rank/" + eventId, 1);
                var gems = new JObject { ["item_type"] = 11, ["item_id"] = 0, ["num"] = 10, ["text"] = "ジェム" };
                if (rec.Win + rec.Lose <= ev.StartRewards) start.Add(Reward(p, gems));
                if (PlayedToday() <= ev.PlayRewards) play.Add(Reward(p, gems));
                var point = rec.Point;
                foreach (var x in EventRows("master_rankmatch_point_reward", eventId).Where(x => (int)x["point"] > (int)before["point"] && (int)x["point"] <= point))
                    rewards.Add(Reward(p, x));
                foreach (var l in levels.Where(l => (int)l["level"] > Level(beforeExp) && (int)l["level"] <= Level(p.Exp)))
                    gained.Add(Reward(p, new JObject { ["item_type"] = l["item_type"], ["item_id"] = l["item_id"], ["num"] = l["num"], ["text"] = l["item_name"] }));
            }
            var after = RankStatus(p, eventId);
            var next = EventRows("master_rankmatch_point_reward", eventId).FirstOrDefault(x => (int)x["point"] > (int)after["point"]);
            return new JObject { ["multibattle"] = new JObject
            {
                ["before_level"] = Level(beforeExp), ["before_exp"] = beforeExp, ["after_level"] = Level(p.Exp), ["after_exp"] = p.Exp,
                ["level_up_reward"] = gained, ["before"] = before, ["after"] = after, ["point_reward"] = rewards,
                ["next_point_reward"] = next == null ? null : Item(next), ["multi_start_reward"] = start, ["multi_start_reward_rest"] = Math.Max(0, ev.StartRewards - rec.Win - rec.Lose),
                ["multi_play_reward"] = play, ["multi_play_reward_rest"] = Math.Max(0, ev.PlayRewards - PlayedToday()),
                ["before_god_rank"] = GodRank(before), ["after_god_rank"] = GodRank(after),
                ["banner"] = after["banner"], ["prev_rank_point"] = before["point"],
            } };
        }

        // The place by points among the players at GOD, the highest hierarchy (so all who have more points are there too); 0 below it.
        static int GodRank(JObject status) => (string)status["title"] == "GOD" ? (int)status["ranking"] : 0;

        JObject Reward(Player p, JToken row)
        {
            if (p.Currencies.ContainsKey((int)row["item_type"])) p.Currencies[(int)row["item_type"]] += (int)row["num"];
            return Item(row);
        }

        static JObject Item(JToken row) => new JObject { ["item_type"] = row["item_type"], ["item_id"] = row["item_id"], ["num"] = row["num"], ["text"] = row["text"] };

        // A player as a friend row: their commons, the relation to the viewer (0 none, 1 followed by the viewer,
        // 2 following the viewer, 3 both), their last login, whether they called the viewer, and their rank-match
        // title, rank and rank image in the current event.
        JObject FriendRow(Player viewer, Player o)
        {
            var row = o.Commons();
            row["status"] = (viewer.Follows.Contains(o.PlayerId) ? 1 : 0) + (o.Follows.Contains(viewer.PlayerId) ? 2 : 0);
            row["last_login"] = o.LastLogin.ToString("yyyy/MM/dd HH:mm");
            row["is_call"] = viewer.FriendCalls.Contains(o.PlayerId);
            var ev = Events.FirstOrDefault(e => e.End > DateTime.UtcNow);
            var status = ev == null ? null : RankStatus(o, ev.Id);
            row["title"] = status?["title"] ?? "";
            row["rank"] = status?["rank"] ?? "";
            if (status != null) row["rank_img_path"] = (string)row["title"] == "GOD" ? "Rank/GOD.png" : $"Rank/{row["title"]}_{row["rank"]}.png";
            return row;
        }
    }
}
