// Stand-in for the game's server API (part of the server stand-in): login, the player's common data and the
// master data, computed from the request and the server's state. Master tables come from data/masters.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    // One player's state on the server.
    public partial class Player
    {
        public string Uuid, SessionId, PlayerId, DeviceInfo, Name = "", RankImgPath = "";
        public int Exp, Tutorial, PartnerId, CostumeId, DeckId, LeaderCardId, BeforeTitleId, AfterTitleId;
        public HashSet<int> Costumes = new HashSet<int>();                             // owned costume ids
        public Dictionary<int, int> Currencies = new Dictionary<int, int> { [10] = 0, [11] = 0 }; // paid 10, free 11

        public JObject Commons() => new JObject
        {
            ["name"] = Name, ["exp"] = Exp, ["before_title_id"] = BeforeTitleId, ["after_title_id"] = AfterTitleId,
            ["partner_id"] = PartnerId, ["costume_id"] = CostumeId, ["leader_card_id"] = LeaderCardId,
            ["player_id"] = PlayerId, ["rank_img_path"] = RankImgPath, ["deck_id"] = DeckId, ["tutorial"] = Tutorial,
        };

        // Each currency as {type, num}, plus type 21 (both kinds of gem) as the sum of paid and free.
        public JArray CurrencyList()
        {
            var list = new JArray(Currencies.OrderBy(c => c.Key).Select(c => new JObject { ["type"] = c.Key, ["num"] = c.Value }));
            list.Add(new JObject { ["type"] = 21, ["num"] = Currencies.GetValueOrDefault(10) + Currencies.GetValueOrDefault(11) });
            return list;
        }
    }

    public sealed partial class GameServer
    {
        public int Build = 2; // E1's answer: 2 Develop, 5 Staging, 7 Examination, else Product
        public Dictionary<string, JArray> Masters = new Dictionary<string, JArray>();   // table name -> rows
        public Dictionary<string, int> MasterVersions = new Dictionary<string, int>(); // table name -> version

        void LoadMasters()
        {
            var file = Path.Combine(DataPath, "masters.json");
            foreach (var t in JObject.Parse(File.ReadAllText(file)).Properties())
            {
                Masters[t.Name] = (JArray)t.Value;
                if (!MasterVersions.ContainsKey(t.Name)) MasterVersions[t.Name] = 1;
            }
        }

        void AddApiRoutes()
        {
            Route("GET", "build", r => new JObject { ["build"] = Build });
            Route("POST", "auth", r => Login(r, NewPlayer(r.Form.GetValueOrDefault("device_info"))));
            Route("GET", "auth/{uuid}", r => Login(r, Players.GetValueOrDefault(r.Params["uuid"]) ?? throw new ApiError(404, "Unknown uuid.")));
            Route("GET", "commons", r => new JObject { ["commons"] = r.Player.Commons() });
            Route("POST", "commons", UpdateCommons);
            Route("GET", "versions", r => new JObject { ["versions"] = Versions() });
            Route("GET", "masters/{names}", r => new JObject
            {
                ["masters"] = new JObject(r.Params["names"].Split(',').Distinct().Where(Masters.ContainsKey).Select(n => new JProperty(n, Masters[n])))
            });
        }

        // A new player starts with the first partner, that partner's first costume, the first card as leader and the
        // first before/after titles of the master data.
        Player NewPlayer(string deviceInfo)
        {
            var p = new Player { Uuid = Guid.NewGuid().ToString(), DeviceInfo = deviceInfo, PlayerId = (100000001 + Players.Count).ToString(), DeckId = 1 };
            p.PartnerId = FirstId("master_partners", "id");
            p.CostumeId = FirstId("master_partner_costumes", "id", c => (int)c["partner_id"] == p.PartnerId);
            p.LeaderCardId = FirstId("master_cards", "1");
            p.BeforeTitleId = FirstId("master_titles", "id", t => (int)t["before_after_flg"] == 1);
            p.AfterTitleId = FirstId("master_titles", "id", t => (int)t["before_after_flg"] == 2);
            if (p.CostumeId != 0) p.Costumes.Add(p.CostumeId);
            Players[p.Uuid] = p;
            return p;
        }

        int FirstId(string table, string key, Func<JToken, bool> where = null)
        {
            var row = Masters.GetValueOrDefault(table)?.FirstOrDefault(x => where == null || where(x));
            return row == null ? 0 : (int)row[key];
        }

        // Issues a new session and replies with auth plus the parts named in ?embed=.
        JObject Login(Request r, Player p)
        {
            p.SessionId = Guid.NewGuid().ToString("N");
            p.CountLogin(DateTime.Now);
            var reply = new JObject { ["auth"] = new JObject { ["uuid"] = p.Uuid, ["session_id"] = p.SessionId } };
            var embeds = r.Embeds;
            if (embeds.Contains("commons")) reply["commons"] = p.Commons();
            if (embeds.Contains("partnercostumes")) reply["partnercostumes"] = PartnerCostumes(p);
            if (embeds.Contains("currencies")) reply["currencies"] = p.CurrencyList();
            return reply;
        }

        // Every costume of the master data with status 1 (released) if the player owns it, else 0.
        JArray PartnerCostumes(Player p) => new JArray((Masters.GetValueOrDefault("master_partner_costumes") ?? new JArray())
            .Select(c => new JObject { ["costume_id"] = c["id"], ["status"] = p.Costumes.Contains((int)c["id"]) ? 1 : 0 }));

        static readonly Dictionary<string, Action<Player, int>> CommonSetters = new Dictionary<string, Action<Player, int>>
        {
            ["tutorial"] = (p, v) => p.Tutorial = v,
            ["partner_id"] = (p, v) => p.PartnerId = v,
            ["costume_id"] = (p, v) => p.CostumeId = v,
            ["deck_id"] = (p, v) => { p.DeckId = v; p.LeaderCardId = p.Decks.FirstOrDefault(d => d.Id == v)?.LeaderCardId ?? p.LeaderCardId; },
            ["before_title_id"] = (p, v) => p.BeforeTitleId = v,
            ["after_title_id"] = (p, v) => p.AfterTitleId = v,
        };

        // Sets the posted fields (all checked before any is applied) and replies with the new commons.
        JObject UpdateCommons(Request r)
        {
            var p = r.Player;
            var values = CommonSetters.Keys.Where(r.Form.ContainsKey).ToDictionary(k => k, r.Int);
            if (r.Form.TryGetValue("name", out var name)) p.Name = name;
            foreach (var v in values) CommonSetters[v.Key](p, v.Value);
            return new JObject { ["commons"] = p.Commons() };
        }

        // The "versions" entry (sent back by the client as X-Master-Version) carries the highest table version.
        JArray Versions()
        {
            var list = new JArray(new JObject { ["name"] = "versions", ["version"] = MasterVersions.Values.DefaultIfEmpty(1).Max() });
            foreach (var t in Masters.Keys) list.Add(new JObject { ["name"] = t, ["version"] = MasterVersions[t] });
            return list;
        }
    }
}
