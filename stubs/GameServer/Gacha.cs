// Stand-in for the game's server API (part of the server stand-in): the gachas and prebuilt decks of the "gachas"
// table, draws by the detail's rates (normal draws give packs of three cards, rare draws one card, as the client's
// effect plays them), paid in the detail's currency; the cards drawn or bought join the player's cards.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class Player
    {
        public Dictionary<int, int> Items = new Dictionary<int, int>();   // item id -> count
        public List<int> GrantedCards = new List<int>();                  // card ids granted here, one entry a copy
        public Dictionary<int, int> Draws = new Dictionary<int, int>();   // gacha detail id -> times drawn
        public HashSet<int> BoughtDecks = new HashSet<int>();             // product ids of decks bought
    }

    public sealed partial class GameServer
    {
        public Random Random = new Random(); // the draws' random source; a test may seed it

        void AddGachaRoutes()
        {
            Route("GET", "gachas", r => new JObject
            {
                ["gachas"] = new JArray(Masters["gachas"].Select(g => Gacha(r.Player, g))),
                ["currencies"] = r.Player.CurrencyList(), ["items"] = ItemList(r.Player),
            });
            Route("GET", "gachas/details/{id}", r =>
            {
                var g = GachaRow(Param(r, "id"));
                return new JObject { ["gachas"] = new JObject { ["cards"] = g["cards"], ["rate"] = g["rate"] } };
            });
            Route("GET", "gachas/exec/{id}/{count}", Draw);
            Route("GET", "gachas/buy/{id}", BuyDeck);
        }

        JToken GachaRow(int productId) =>
            Masters["gachas"].FirstOrDefault(g => (int)g["product_id"] == productId) ?? throw new ApiError(404, "Unknown gacha.");

        // The gacha as the client reads it: the row without its card list and rates, each detail with the player's counts.
        JObject Gacha(Player p, JToken row)
        {
            var g = (JObject)row.DeepClone();
            g.Remove("cards");
            g.Remove("rate");
            foreach (JObject d in g["details"])
            {
                d["gacha_id"] = g["product_id"];
                d["draw_number"] = p.Draws.GetValueOrDefault((int)d["id"]);
                d["exec_draw_number"] = d["max_draw_number"];
                d["enable"] = (int)g["type"] == 2 && p.BoughtDecks.Contains((int)g["product_id"]) ? 0 : 1;
            }
            return g;
        }

        // Draws count times from a type 1 gacha's detail: packs of three by the normal rates, or single cards by the rare ones.
        JObject Draw(Request r)
        {
            var p = r.Player;
            int id = Param(r, "id"), count = Param(r, "count");
            var gacha = Masters["gachas"].FirstOrDefault(g => (int)g["type"] == 1 && g["details"].Any(d => (int)d["id"] == id)) ?? throw new ApiError(404, "Unknown gacha.");
            var detail = gacha["details"].First(d => (int)d["id"] == id);
            if (count < 1 || count > (int)detail["max_draw_number"]) throw new ApiError(400, "Invalid draw count.");
            Pay(p, (int)detail["item_type"], (int)detail["item_id"], (int)detail["num"] * count);
            var rare = (int)detail["is_rare"];
            var rate = gacha["rate"].First(x => (int)x["is_rare"] == rare);
            var cards = gacha["cards"].Select(c => (int)c).ToList();
            var drawn = Enumerable.Range(0, count * (rare == 1 ? 1 : 3)).Select(_ => DrawCard(cards, rate)).ToList();
            p.Draws[id] = p.Draws.GetValueOrDefault(id) + count;
            Count(p, "draw", drawn.Count);
            return new JObject { ["gachas"] = GrantCards(p, drawn), ["currencies"] = p.CurrencyList() };
        }

        // A rarity by the rates ("1".."4", percent) among the rarities the gacha holds, then one of its cards of that rarity.
        int DrawCard(List<int> cards, JToken rate)
        {
            double Rate(int rarity) => double.Parse((string)rate[rarity.ToString()] ?? "0", CultureInfo.InvariantCulture);
            var byRarity = cards.GroupBy(Rarity).Where(g => Rate(g.Key) > 0).ToList();
            var roll = Random.NextDouble() * byRarity.Sum(g => Rate(g.Key));
            var group = byRarity.FirstOrDefault(g => (roll -= Rate(g.Key)) < 0) ?? byRarity.Last();
            return group.ElementAt(Random.Next(group.Count()));
        }

        int Rarity(int cardId) => (int)Masters["master_cards"].First(c => (int)c["1"] == cardId)["11"];

        // A prebuilt deck (type 2), bought once at its first detail's price: all its cards.
        JObject BuyDeck(Request r)
        {
            var p = r.Player;
            var gacha = GachaRow(Param(r, "id"));
            if ((int)gacha["type"] != 2) throw new ApiError(400, "Not a deck.");
            if (p.BoughtDecks.Contains((int)gacha["product_id"])) throw new ApiError(400, "The deck is already bought.");
            var detail = gacha["details"][0];
            Pay(p, (int)detail["item_type"], (int)detail["item_id"], (int)detail["num"]);
            p.BoughtDecks.Add((int)gacha["product_id"]);
            return new JObject { ["gachas"] = GrantCards(p, gacha["cards"].Select(c => (int)c).ToList()), ["currencies"] = p.CurrencyList() };
        }

        // Adds the cards to the player's collection; each result is new (1) when the player held no copy before.
        JArray GrantCards(Player p, List<int> cards)
        {
            var owned = Collector(p).Collection;
            var result = new JArray(cards.Select(c => new JObject { ["card_id"] = c, ["new"] = owned.ContainsKey(c) ? 0 : 1 }));
            foreach (var c in cards) owned[c] = owned.GetValueOrDefault(c) + 1;
            p.GrantedCards.AddRange(cards);
            return result;
        }

        // Takes a price in an item (1) or a currency: paid 10, free 11, or 21 either kind, free first.
        void Pay(Player p, int itemType, int itemId, int cost)
        {
            var held = itemType == 1 ? p.Items.GetValueOrDefault(itemId)
                : itemType == 21 ? p.Currencies[10] + p.Currencies[11] : p.Currencies.GetValueOrDefault(itemType);
            if (held < cost) throw new ApiError(400, "Not enough to pay.");
            if (itemType == 1) p.Items[itemId] -= cost;
            else if (itemType != 21) p.Currencies[itemType] -= cost;
            else
            {
                var free = Math.Min(cost, p.Currencies[11]);
                p.Currencies[11] -= free;
                p.Currencies[10] -= cost - free;
            }
        }

        // A {name} segment of the route as an integer.
        static int Param(Request r, string name) =>
            int.TryParse(r.Params[name], out var v) ? v : throw new ApiError(400, $"Invalid {name}: '{r.Params[name]}'.");

        JArray ItemList(Player p) => new JArray(p.Items.Select(i => new JObject { ["item_id"] = i.Key, ["num"] = i.Value }));
    }
}
