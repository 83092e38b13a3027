// Stand-in for the game's server API (part of the server stand-in): the player's cards, power-ups, decks, sleeves,
// partners and costumes, computed from the master data and the player's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public class Deck
    {
        public int Id, SleeveId, LeaderCardId;
        public string Name;
        public List<int> Cards = new List<int>(); // one card id per copy
    }

    public partial class Player
    {
        public Dictionary<int, int> Collection;                    // card id -> copies; null until the starter set is given
        public List<Deck> Decks = new List<Deck>();
        public HashSet<int> Sleeves = new HashSet<int>();
    }

    public sealed partial class GameServer
    {
        const int DeckSize = 20, CopiesPerCard = 3;
        const string EmptyDeck = "1000010"; // what the client sends for a deck with no cards

        void AddCardRoutes()
        {
            Route("GET", "cards", r => new JObject { ["cards"] = CardList(Collector(r)) });
            Route("GET", "evolutions/", r => new JObject { ["evolutions"] = Evolutions(Collector(r)) });
            Route("POST", "evolutions/", PowerUp);
            Route("GET", "decks", r =>
            {
                var p = Collector(r);
                var reply = new JObject { ["decks"] = new JArray(p.Decks.Select(DeckJson)) };
                if (r.Embeds.Contains("cards")) reply["cards"] = CardList(p);
                if (r.Embeds.Contains("cardsleeves")) reply["cardsleeves"] = new JArray(p.Sleeves.OrderBy(s => s).Select(s => new JObject { ["sleeve_id"] = s, ["enable"] = 1 }));
                return reply;
            });
            Route("POST", "decks/{id}", SaveDeck);
            Route("POST", "decks/{id}/", r =>
            {
                var name = r.Form.GetValueOrDefault("name");
                if (string.IsNullOrEmpty(name)) throw new ApiError(400, "The deck needs a name.");
                DeckOf(Collector(r), r).Name = name;
                return new JObject();
            });
            Route("POST", "decks/{id}/auto/{type}", AutoBuild);
            Route("GET", "partners", r => new JObject { ["partners"] = Partners(r.Player), ["partnercostumes"] = PartnerCostumes(r.Player) });
        }

        JToken Card(int id) => Masters["master_cards"].FirstOrDefault(c => (int)c["1"] == id);

        // A new collector gets 4 copies of each library card's first level, every sleeve, and three decks: the first
        // built by the power rule and in use, the others empty.
        Player Collector(Request r) => Collector(r.Player);

        Player Collector(Player p)
        {
            if (p.Collection != null) return p;
            p.Collection = Masters["master_cards"].Where(c => (int)c["16"] == 1)
                .GroupBy(c => (int)c["2"]).ToDictionary(g => (int)g.OrderBy(c => (int)c["6"]).First()["1"], g => 4);
            p.Sleeves = Masters["master_card_sleeves"].Select(s => (int)s["id"]).ToHashSet();
            for (int i = 1; i <= 3; i++) p.Decks.Add(new Deck { Id = i, Name = "デッキ" + i, SleeveId = p.Sleeves.Min() });
            AutoDeck(p, p.Decks[0], "power");
            p.DeckId = 1;
            p.LeaderCardId = p.Decks[0].LeaderCardId;
            return p;
        }

        static JArray CardList(Player p) => new JArray(p.Collection.OrderBy(c => c.Key).Select(c => new JObject { ["card_id"] = c.Key, ["num"] = c.Value }));

        static JObject DeckJson(Deck d) => new JObject
        {
            ["deck_id"] = d.Id, ["name"] = d.Name, ["cards"] = string.Join(",", d.Cards), ["sleeve_id"] = d.SleeveId, ["leader_card_id"] = d.LeaderCardId,
        };

        // Copies of a card held by a deck count as used; the most any one deck holds is its used number.
        static int Used(Player p, int id) => p.Decks.Select(d => d.Cards.Count(c => c == id)).DefaultIfEmpty(0).Max();

        static JArray Evolutions(Player p) => new JArray(p.Collection.OrderBy(c => c.Key)
            .Select(c => new JObject { ["card_id"] = c.Key, ["num"] = c.Value, ["used_num"] = Used(p, c.Key) }));

        static Deck DeckOf(Player p, Request r) => p.Decks.FirstOrDefault(d => d.Id.ToString() == r.Params["id"]) ?? throw new ApiError(404, "Unknown deck.");

        static void Take(Player p, int id)
        {
            if (--p.Collection[id] == 0) p.Collection.Remove(id);
        }

        // The card goes up one level; a copy of the material, of the same line and outside every deck, is used up. A
        // deck that held the raised copy holds the raised card.
        JObject PowerUp(Request r)
        {
            var p = Collector(r);
            int id = r.Int("card_id"), material = r.Int("material_id");
            var card = Card(id);
            if (card == null || !p.Collection.ContainsKey(id)) throw new ApiError(400, "You do not have that card.");
            var next = Masters["master_cards"].FirstOrDefault(c => (int)c["2"] == (int)card["2"] && (int)c["6"] == (int)card["6"] + 1)
                ?? throw new ApiError(400, "The card is at its highest level.");
            if ((int?)Card(material)?["2"] != (int)card["2"]) throw new ApiError(400, "The material must be of the same card.");
            if (p.Collection.GetValueOrDefault(material) - Used(p, material) < 1 || material == id && p.Collection[id] < 2) throw new ApiError(400, "No free copy of the material.");
            Take(p, id);
            Take(p, material);
            p.Collection[(int)next["1"]] = p.Collection.GetValueOrDefault((int)next["1"]) + 1;
            foreach (var d in p.Decks.Where(d => d.Cards.Count(c => c == id) > p.Collection.GetValueOrDefault(id)))
            {
                d.Cards[d.Cards.IndexOf(id)] = (int)next["1"];
                if (d.LeaderCardId == id && !d.Cards.Contains(id)) d.LeaderCardId = (int)next["1"];
            }
            return new JObject { ["evolutions"] = Evolutions(p) };
        }

        // Posted cards (with their leader), a leader alone, or a sleeve.
        JObject SaveDeck(Request r)
        {
            var p = Collector(r);
            var deck = DeckOf(p, r);
            if (r.Form.TryGetValue("cards", out var cards))
            {
                var ids = cards == EmptyDeck ? new List<int>() : cards.Split(',').Select(int.Parse).ToList();
                if (ids.GroupBy(c => c).Any(g => g.Count() > p.Collection.GetValueOrDefault(g.Key))) throw new ApiError(400, "You do not have those cards.");
                if (ids.Count > DeckSize) throw new ApiError(400, "Too many cards.");
                var leader = r.Int("leader_card_id");
                if (ids.Count > 0 ? !ids.Contains(leader) : leader != 0) throw new ApiError(400, "The leader must be in the deck.");
                deck.Cards = ids;
                deck.LeaderCardId = leader;
            }
            else if (r.Form.ContainsKey("leader_card_id"))
            {
                if (!deck.Cards.Contains(r.Int("leader_card_id"))) throw new ApiError(400, "The leader must be in the deck.");
                deck.LeaderCardId = r.Int("leader_card_id");
            }
            else if (r.Form.ContainsKey("sleeve_id"))
            {
                if (!p.Sleeves.Contains(r.Int("sleeve_id"))) throw new ApiError(400, "You do not have that sleeve.");
                deck.SleeveId = r.Int("sleeve_id");
            }
            if (deck.Id == p.DeckId) p.LeaderCardId = deck.LeaderCardId;
            return new JObject();
        }

        JObject AutoBuild(Request r)
        {
            var p = Collector(r);
            var deck = DeckOf(p, r);
            if (!AutoDeck(p, deck, r.Params["type"])) throw new ApiError(400, "Unknown build type.");
            if (deck.Id == p.DeckId) p.LeaderCardId = deck.LeaderCardId;
            return new JObject { ["decks"] = new JObject { ["leader_card_id"] = deck.LeaderCardId, ["deck"] = new JArray(deck.Cards) } };
        }

        // Takes owned copies in the rule's order, at most 3 of a card line and 20 in all; the first is the leader.
        // power: strongest first. balance: one copy of each cost in turn, strongest first within a cost.
        // defense: cards with a trigger skill first, then the cheapest.
        bool AutoDeck(Player p, Deck deck, string type)
        {
            var copies = p.Collection.SelectMany(c => Enumerable.Repeat(Card(c.Key), c.Value)).ToList();
            IEnumerable<JToken> order;
            switch (type)
            {
                case "power": order = copies.OrderByDescending(c => (int)c["13"]); break;
                case "balance":
                    order = copies.GroupBy(c => (int)c["12"])
                        .SelectMany(g => g.OrderByDescending(c => (int)c["13"]).Select((c, i) => (c, i)))
                        .OrderBy(x => x.i).ThenBy(x => (int)x.c["12"]).Select(x => x.c);
                    break;
                case "defense": order = copies.OrderByDescending(c => (int)c["18"] != 0).ThenBy(c => (int)c["12"]).ThenByDescending(c => (int)c["13"]); break;
                default: return false;
            }
            var cards = new List<int>();
            foreach (var c in order)
                if (cards.Count < DeckSize && cards.Count(id => (int)Card(id)["15"] == (int)c["15"]) < CopiesPerCard) cards.Add((int)c["1"]);
            deck.Cards = cards;
            deck.LeaderCardId = cards.FirstOrDefault();
            return true;
        }

        // A partner is released from the start (release type 0) or once the main quest named by its release value is
        // cleared; a released partner brings its first costume.
        JArray Partners(Player p) => new JArray(Masters["master_partners"].Select(m =>
        {
            var released = (int)m["release_type"] == 0 || p.QuestStates.GetValueOrDefault((int)m["release_value"]) == 2;
            var costume = FirstId("master_partner_costumes", "id", c => (int)c["partner_id"] == (int)m["id"]);
            if (released && costume != 0) p.Costumes.Add(costume);
            return new JObject { ["partner_id"] = m["id"], ["status"] = released ? 1 : 0 };
        }));
    }
}
