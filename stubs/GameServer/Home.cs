// Stand-in for the game's server API (part of the server stand-in): the home summary (banners, badges, the friend
// call), the profile details, computed from the player's state (presents and missions as Rewards.cs keeps them); and the news host's article list,
// answered for the host NewsHost (reached over plain http, see the BestHTTP stand-in's PlainHttpHosts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class Player
    {
        public HashSet<int> Titles = new HashSet<int>();                            // titles won; those of reward group 0 every player holds
        public SortedSet<DateTime> LoginDays = new SortedSet<DateTime>();           // days with a login
        public Dictionary<string, int> BattleStats = new Dictionary<string, int>(); // the details' battle counts, by their names (and the win streaks)

        public void CountLogin(DateTime now) => LoginDays.Add(now.Date);
    }

    public sealed partial class GameServer
    {
        public const string NewsHost = "notifications.example";
        static readonly string[] BattleStatNames = { "total_number_of_battles", "total_number_of_victories", "maximum_number_of_contests",
            "total_anima_destruction_number", "interpersonal_total_number_of_battles", "interpersonal_total_number_of_victories",
            "interpersonal_maximum_number_of_contests", "interpersonal_minimum_number_of_turn", "interpersonal_maximum_number_of_damage_in_turn" };

        // Home banners: link "gacha" (content_id = gacha product id), "shop", "multi", or a URL; shown between the datetimes.
        public JArray Banners = new JArray(
            Banner(1, "gacha", 1, 1, "2020-01-01 00:00:00", "2099-12-31 23:59:59"),
            Banner(2, "shop", 0, 2, "2020-01-01 00:00:00", "2099-12-31 23:59:59"),
            Banner(3, "http://game.example/webview/event/", 0, 3, "2020-01-01 00:00:00", "2099-12-31 23:59:59"),
            Banner(4, "multi", 0, 4, "2020-01-01 00:00:00", "2099-12-31 23:59:59"),
            Banner(5, "http://game.example/webview/event/old/", 0, 0, "2020-01-01 00:00:00", "2020-12-31 23:59:59"));

        // News articles of the news host: {id, category, platform, status, start_datetime/end_datetime (yyyyMMddHHmm), title, body, ...}.
        public JArray News = new JArray(Article(1, "メンテナンスのお知らせ", "<p>メンテナンスを行います。</p>"), Article(2, "新カード登場", "<p>新しいカードが登場しました。</p>"));

        public static JObject Banner(int id, string link, int contentId, int priority, string start, string end) => new JObject
        {
            ["id"] = id, ["image_path"] = $"banner/banner_{id:D3}.png", ["link"] = link, ["content_id"] = contentId,
            ["priority"] = priority, ["start_datetime"] = start, ["end_datetime"] = end,
        };

        public static JObject Article(int id, string title, string body, int category = 0) => new JObject
        {
            ["id"] = id, ["category"] = category.ToString(), ["platform"] = "2", ["status"] = "2", ["priority"] = id.ToString(),
            ["start_datetime"] = "202001010000", ["end_datetime"] = "209912312359", ["title"] = title, ["body"] = body,
            ["note"] = "", ["template_flg"] = 0, ["delete_flg"] = 0, ["vin"] = "", ["custom_field"] = "", ["update_date"] = "202001010000",
        };

        void AddHomeRoutes()
        {
            Route("GET", "home", r => new JObject { ["home"] = Home(r.Player) });
            Route("GET", "details", r => Details(r.Player, r.Embeds));
        }

        JArray MissionIds(Player p, int state) => new JArray(Missions(p).Where(m => (int)m["state"] == state).Select(m => m["mission_id"]));

        JObject Home(Player p) => new JObject
        {
            ["unopen_presents"] = PresentsOf(p).Count(x => (int)x["state"] == 1), ["friend_call"] = p.FriendCalls.Count,
            ["solo_new_stories"] = new JArray(OpenQuests(p)), ["partner_new_stories"] = new JArray(OpenPartnerQuests(p)),
            ["new_mission"] = MissionIds(p, 1), ["reward_mission"] = MissionIds(p, 3), ["banner"] = Banners,
        };

        // Main quests released (no condition, or the quest it names cleared) and not yet cleared.
        IEnumerable<int> OpenQuests(Player p) => Masters["master_quests"]
            .Where(q => (string)q["release_condition"] == "" || p.QuestStates.GetValueOrDefault(int.Parse((string)q["release_condition"])) == 2)
            .Select(q => (int)q["id"]).Where(id => p.QuestStates.GetValueOrDefault(id) != 2);

        // Partner quests of the partners whose costumes the player holds.
        IEnumerable<int> OpenPartnerQuests(Player p)
        {
            var partners = Masters["master_partner_costumes"].Where(c => p.Costumes.Contains((int)c["id"])).Select(c => (int)c["partner_id"]).ToHashSet();
            return Masters["master_partner_quests"].Where(q => partners.Contains((int)q["partner_id"])).Select(q => (int)q["id"]);
        }

        IEnumerable<JToken> OwnedTitles(Player p) => Masters["master_titles"].Where(t => (int)t["reward_group_id"] == 0 || p.Titles.Contains((int)t["id"]));

        // details plus the parts named in ?embed=: commons, titles, story/number (quests cleared), cards/number, partners/number.
        JObject Details(Player p, List<string> embeds)
        {
            var continuous = 0;
            for (var day = p.LoginDays.Max; p.LoginDays.Contains(day); day = day.AddDays(-1)) continuous++;
            var details = new JObject { ["login_days"] = p.LoginDays.Count, ["login_continuous_days"] = continuous };
            foreach (var name in BattleStatNames) details[name] = p.BattleStats.GetValueOrDefault(name);
            var reply = new JObject { ["details"] = details };
            if (embeds.Contains("commons")) reply["commons"] = p.Commons();
            if (embeds.Contains("titles")) reply["titles"] = new JArray(OwnedTitles(p).Select(t => new JObject { ["title_id"] = t["id"], ["created_at"] = 0 }));
            if (embeds.Contains("story/number")) reply["story"] = p.QuestStates.Values.Count(s => s == 2);
            if (embeds.Contains("cards/number")) reply["cards"] = (p.Collection?.Keys ?? Enumerable.Empty<int>()).Append(p.LeaderCardId).Distinct().Count();
            if (embeds.Contains("partners/number"))
                reply["partners"] = Masters["master_partner_costumes"].Where(c => p.Costumes.Contains((int)c["id"])).Select(c => (int)c["partner_id"]).Distinct().Count();
            return reply;
        }

        // Counts a finished battle into its players' statistics: every battle into the totals (battles, wins, the longest
        // win streak, rival units destroyed), an online match (types 11-13) also into the interpersonal ones, with the
        // fewest turns of a win and the most damage dealt to the rival in one turn.
        void CountBattle(BattleState b)
        {
            foreach (var side in new[] { b.First, b.After })
            {
                var stats = Players.Values.FirstOrDefault(p => Uid(p) == side.UserId)?.BattleStats;
                if (stats == null) continue;
                var (won, foe) = (b.Winner == side.UserId, b.Other(side).UserId);
                int turn = 0, destroyed = 0;
                var damage = new Dictionary<int, int>();
                foreach (var log in b.History)
                {
                    var (action, text) = ((int)log["action"], log["text"]);
                    if (action == TurnStartLog) turn++;
                    if (action == DestroyLog && (long)text["user_id"] == foe && (int)text["place"] % 100 <= 3) destroyed++;
                    if (action == DamageLog && (long)text["user_id"] == foe && (int)text["defender_place"] % 100 == 99) damage[turn] = damage.GetValueOrDefault(turn) + (int)text["damage"];
                }
                foreach (var prefix in b.Type < 20 ? new[] { "", "interpersonal_" } : new[] { "" })
                {
                    stats[prefix + "total_number_of_battles"] = stats.GetValueOrDefault(prefix + "total_number_of_battles") + 1;
                    stats[prefix + "total_number_of_victories"] = stats.GetValueOrDefault(prefix + "total_number_of_victories") + (won ? 1 : 0);
                    stats[prefix + "winning_streak"] = won ? stats.GetValueOrDefault(prefix + "winning_streak") + 1 : 0;
                    stats[prefix + "maximum_number_of_contests"] = Math.Max(stats.GetValueOrDefault(prefix + "maximum_number_of_contests"), stats[prefix + "winning_streak"]);
                }
                stats["total_anima_destruction_number"] = stats.GetValueOrDefault("total_anima_destruction_number") + destroyed;
                if (b.Type >= 20) continue;
                var fewest = stats.GetValueOrDefault("interpersonal_minimum_number_of_turn");
                if (won) stats["interpersonal_minimum_number_of_turn"] = fewest == 0 ? b.Turn : Math.Min(fewest, b.Turn);
                stats["interpersonal_maximum_number_of_damage_in_turn"] = Math.Max(stats.GetValueOrDefault("interpersonal_maximum_number_of_damage_in_turn"), damage.Values.DefaultIfEmpty().Max());
            }
        }

        // The news host's list: the articles of the asked category, platform and status, within their dates when
        // dete_limit=1; only the ids when columns=id. The reply is a bare JSON array.
        (int, string, byte[]) NewsList(Request r)
        {
            if (r.Path != "prod") return NotFound();
            var now = DateTime.Now.ToString("yyyyMMddHHmm");
            var list = News.Where(a => new[] { "category", "platform", "status" }.All(k => !r.Query.ContainsKey(k) || (string)a[k] == r.Query[k]))
                .Where(a => r.Query.GetValueOrDefault("dete_limit") != "1" || string.CompareOrdinal((string)a["start_datetime"], now) <= 0 && string.CompareOrdinal(now, (string)a["end_datetime"]) < 0)
                .Select(a => r.Query.GetValueOrDefault("columns") == "id" ? new JObject { ["id"] = a["id"] } : a);
            return (200, "application/json", Encoding.UTF8.GetBytes(new JArray(list).ToString(Formatting.None)));
        }
    }
}
