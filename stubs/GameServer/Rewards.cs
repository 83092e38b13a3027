// Stand-in for the game's server API (part of the server stand-in): the player's currencies and items, the present
// box (a new player gets the "presents" table's gifts) and the missions of the "missions" table, whose progress is
// counted from the player's draws, received presents and purchases (daily missions count the day's only).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class Player
    {
        public List<JObject> Presents;                                         // the present box, given on first look
        public Dictionary<string, int> Counts = new Dictionary<string, int>(); // "draw"/"present"/"purchase", also "yyyyMMdd:draw"...
        public HashSet<string> MissionsReceived = new HashSet<string>();       // mission id, or "id:yyyyMMdd" for a daily one
    }

    public sealed partial class GameServer
    {
        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        static string Today => DateTime.Now.ToString("yyyyMMdd");

        void AddRewardRoutes()
        {
            Route("GET", "currencies", r => new JObject { ["currencies"] = r.Player.CurrencyList(), ["items"] = ItemList(r.Player) });
            Route("GET", "presentboxes", r => PresentBox(r.Player));
            Route("POST", "presentboxes/all", r =>
            {
                var open = PresentsOf(r.Player).Where(x => (int)x["state"] == 1 && (long)x["receipt_dt"] > Now).ToList();
                if (open.Count == 0) throw new ApiError(400, "No presents to receive.");
                open.ForEach(x => Receive(r.Player, x));
                return PresentBox(r.Player);
            });
            Route("POST", "presentboxes/{id}", r =>
            {
                var present = PresentsOf(r.Player).FirstOrDefault(x => (int)x["id"] == Param(r, "id")) ?? throw new ApiError(404, "Unknown present.");
                if ((int)present["state"] != 1 || (long)present["receipt_dt"] <= Now) throw new ApiError(400, "The present can't be received.");
                Receive(r.Player, present);
                return PresentBox(r.Player);
            });
            Route("GET", "missions", r => new JObject { ["missions"] = Missions(r.Player), ["currencies"] = r.Player.CurrencyList() });
            Route("GET", "missions/receive/{id}", r =>
            {
                var mission = Missions(r.Player).FirstOrDefault(x => (int)x["mission_id"] == Param(r, "id")) ?? throw new ApiError(404, "Unknown mission.");
                if ((int)mission["state"] != 3) throw new ApiError(400, "The mission is not complete.");
                r.Player.MissionsReceived.Add(MissionKey(Masters["missions"].First(m => (int)m["id"] == Param(r, "id"))));
                Grant(r.Player, (int)mission["item_type"], (int)mission["item_id"], (int)mission["num"]);
                return new JObject { ["missions"] = Missions(r.Player), ["currencies"] = r.Player.CurrencyList() };
            });
        }

        // Gives an item (1), copies of a card (2) or a currency (10 paid, 11 free).
        void Grant(Player p, int itemType, int itemId, int num)
        {
            if (itemType == 1) p.Items[itemId] = p.Items.GetValueOrDefault(itemId) + num;
            else if (itemType == 2) GrantCards(p, Enumerable.Repeat(itemId, num).ToList());
            else if (itemType == 10 || itemType == 11) p.Currencies[itemType] += num;
            else throw new ApiError(400, "Unknown item type.");
        }

        // Counts what missions track, in all and for today.
        static void Count(Player p, string what, int n)
        {
            foreach (var key in new[] { what, Today + ":" + what }) p.Counts[key] = p.Counts.GetValueOrDefault(key) + n;
        }

        List<JObject> PresentsOf(Player p) => p.Presents ??= Masters["presents"].Select((x, i) => new JObject
        {
            ["id"] = i + 1, ["text"] = x["text"], ["item_type"] = x["item_type"], ["item_id"] = x["item_id"], ["item_name"] = x["item_name"],
            ["num"] = x["num"], ["item_img_path"] = x["item_img_path"], ["receipt_dt"] = Now + 86400 * (int)x["days"], ["state"] = 1, ["updated_at"] = Now,
        }).ToList();

        void Receive(Player p, JObject present)
        {
            Grant(p, (int)present["item_type"], (int)present["item_id"], (int)present["num"]);
            present["state"] = 0;
            present["updated_at"] = Now;
            Count(p, "present", 1);
        }

        JObject PresentBox(Player p) => new JObject
        {
            ["presentboxes"] = new JArray(PresentsOf(p).Select(x => x.DeepClone())), ["currencies"] = p.CurrencyList(), ["items"] = ItemList(p),
        };

        // Each mission with its progress and state: 0 until the mission it follows is received, then 1 new, 2 running,
        // 3 complete, 4 received. A daily mission ends at midnight and counts that day only.
        JArray Missions(Player p) => new JArray(Masters["missions"].Select(m =>
        {
            var daily = (int)m["type"] == 2;
            var done = Math.Min(p.Counts.GetValueOrDefault((daily ? Today + ":" : "") + m["count"]), (int)m["clear_number"]);
            var state = p.MissionsReceived.Contains(MissionKey(m)) ? 4
                : m["after"] != null && !p.MissionsReceived.Contains(m["after"].ToString()) ? 0
                : done >= (int)m["clear_number"] ? 3 : done > 0 ? 2 : 1;
            return new JObject
            {
                ["type"] = m["type"], ["mission_id"] = m["id"], ["name"] = m["name"], ["img_path"] = m["img_path"], ["content"] = m["content"],
                ["clear_number"] = m["clear_number"], ["exec_number"] = done, ["state"] = state, ["item_type"] = m["item_type"],
                ["item_id"] = m["item_id"], ["num"] = m["num"], ["item_img_path"] = m["item_img_path"],
                ["end_datetime"] = daily ? DateTime.Today.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) : (string)m["end_datetime"],
            };
        }));

        static string MissionKey(JToken m) => (int)m["type"] == 2 ? m["id"] + ":" + Today : m["id"].ToString();
    }
}
