// Stand-in for the game's server API (part of the server stand-in): the gem shop of the "shops" table. The list takes
// the player's birthday (yyyyMMdd) and marks what the monthly limit for minors still allows (under 16: 5000 yen,
// under 20: 10000 yen); a purchase start answers the store product id; the store's callback carries the Google
// receipt (json, sign), which is accepted once per order for the product it names, and credits the paid gems.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class Player
    {
        public DateTime? Birthday;
        public Dictionary<string, int> Spent = new Dictionary<string, int>(); // yyyyMM -> yen
        public HashSet<string> Orders = new HashSet<string>();                // order ids credited
    }

    public sealed partial class GameServer
    {
        void AddShopRoutes()
        {
            Route("GET", "shops/{birthday}", r =>
            {
                if (!DateTime.TryParseExact(r.Params["birthday"], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var birthday))
                    throw new ApiError(400, "Invalid birthday.");
                r.Player.Birthday = birthday;
                return new JObject { ["shops"] = new JArray(Masters["shops"].Select(s => new JObject
                {
                    ["id"] = s["id"], ["name"] = s["name"], ["description"] = s["description"], ["price"] = s["price"],
                    ["is_possible"] = CanBuy(r.Player, s) ? 1 : 0,
                })) };
            });
            Route("GET", "shops/buy/{id}/{platform}", r =>
            {
                var shop = Masters["shops"].FirstOrDefault(s => (int)s["id"] == Param(r, "id")) ?? throw new ApiError(404, "Unknown shop item.");
                if (!CanBuy(r.Player, shop)) throw new ApiError(400, "Over the monthly purchase limit.");
                return new JObject { ["shops"] = shop["product_id"] };
            });
            Route("POST", "shops/callback", r =>
            {
                var p = r.Player;
                JObject purchase;
                try { purchase = JObject.Parse(r.Form.GetValueOrDefault("json") ?? ""); }
                catch (Exception) { throw new ApiError(400, "Invalid receipt."); }
                var productId = r.Form.GetValueOrDefault("product_id");
                var order = (string)purchase["orderId"];
                var shop = Masters["shops"].FirstOrDefault(s => (string)s["product_id"] == productId);
                if (shop == null || (string)purchase["productId"] != productId || string.IsNullOrEmpty(order)
                    || string.IsNullOrEmpty(r.Form.GetValueOrDefault("sign"))) throw new ApiError(400, "Invalid receipt.");
                if (!p.Orders.Add(order)) throw new ApiError(400, "The order is already credited.");
                p.Currencies[10] += (int)shop["num"];
                var month = DateTime.Now.ToString("yyyyMM");
                p.Spent[month] = p.Spent.GetValueOrDefault(month) + (int)shop["price"];
                Count(p, "purchase", 1);
                return new JObject { ["shops"] = productId, ["currencies"] = p.CurrencyList() };
            });
        }

        static bool CanBuy(Player p, JToken shop)
        {
            if (!(p.Birthday is DateTime b)) return false;
            var today = DateTime.Today;
            var age = today.Year - b.Year - (today < b.AddYears(today.Year - b.Year) ? 1 : 0);
            var limit = age < 16 ? 5000 : age < 20 ? 10000 : int.MaxValue;
            return p.Spent.GetValueOrDefault(today.ToString("yyyyMM")) + (int)shop["price"] <= limit;
        }
    }
}
