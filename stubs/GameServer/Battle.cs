// Stand-in for the game's battle server (part of the server stand-in): a plain battle state that each command
// changes as its name says, answered as {"battle":{"current","snapshot"}} with the logs the client replays.
// Rules: each side has 3 hp and a deck of the master cards twice; a turn start gives the turn player one energy
// from the deck and a draw; a unit placed on slots 1-3 pays its cost (the paid energy goes back under the deck);
// a trigger (slots 4-6, one a turn) is placed free and used free from the next turn, raising the power of one of its
// owner's units by 500 (the unit is asked for: error 90000); one hand card a turn may become energy (slot 7); a
// unit attacks once a turn from the turn after it came, lowering a unit's power by its own (0 destroys it) or, when
// the other side has no unit, the player's hp by power/1000 (at least 1). Hp 0 or a give-up ends it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class Player
    {
        public Dictionary<int, int> StoryBattles = new Dictionary<int, int>(); // story token -> battle id
    }

    public class BattleCard
    {
        public long Select, User;
        public int CardId, Power, Cost, Attack, Sick, Locked, Skill;

        public JObject Json(bool actionable = false) => new JObject
        {
            ["select_id"] = Select, ["user_id"] = User, ["card_id"] = CardId, ["attack_number"] = Attack, ["power"] = Power,
            ["cost"] = Cost, ["action_flg"] = actionable ? 1 : 0, ["summon_sick"] = Sick, ["is_user_trigger_locked"] = Locked,
            ["is_perm_trigger"] = 0, ["is_token"] = 0, ["can_force_direct"] = 0,
        };
    }

    public class BattleSide
    {
        public long UserId;
        public bool Cpu, PlacedTrigger, PlacedEnergy;
        public string Name = "", Title = "", Partner = "";
        public int Hp = 3, MaxHp = 3, Base; // Base: 100 (first) or 200 (after), the side's field numbers
        public List<BattleCard> Stock = new List<BattleCard>(), Hands = new List<BattleCard>(), Energies = new List<BattleCard>();
        public int Energy => Energies.Count;
    }

    public class BattleState
    {
        public string Target;
        public int Id, Type, Turn, Victory, Level; // Level: the CPU's, the AI battle's difficulty (0 for stories and lessons)
        public long TurnUser, Winner;
        public bool Started, Closed;
        public HashSet<long> Settled = new HashSet<long>(); // players whose match result was counted
        public BattleSide First, After;
        public Dictionary<int, BattleCard> Fields = new Dictionary<int, BattleCard>();
        public JArray Logs = new JArray(), History = new JArray();
        public JObject Opening, Before;
        public bool Over => Winner != 0;
        public BattleSide Side(long user) => First.UserId == user ? First : After;
        public BattleSide Other(BattleSide s) => s == First ? After : First;
        public IEnumerable<int> Units(BattleSide s) => Enumerable.Range(s.Base + 1, 3).Where(Fields.ContainsKey);
    }

    public sealed partial class GameServer
    {
        public readonly Dictionary<int, BattleState> Battles = new Dictionary<int, BattleState>();

        void AddBattleRoutes()
        {
            Route("GET", "battle/create/{type}/{target}", r => Create(r, false));
            Route("GET", "battle/create/{type}/{target}/{event}", r => Create(r, false));
            Route("GET", "battle/createdebug/{type}/{target}", r => Create(r, true));
            Route("GET", "battle/close/{id}", r =>
            {
                var b = FindBattle(r);
                b.Closed = true;
                return Reply(b, Uid(r.Player));
            });
            Route("GET", "battle/{id}", Command);
        }

        static long Uid(Player p) => long.Parse(p.PlayerId);

        BattleState FindBattle(Request r) =>
            int.TryParse(r.Params["id"], out var id) && Battles.TryGetValue(id, out var b) ? b : throw new ApiError(404, "Unknown battle.");

        JObject Create(Request r, bool debug)
        {
            var player = r.Player;
            var type = int.Parse(r.Params["type"]);
            var target = r.Params["target"];
            var rival = type >= 20 ? null : Players.Values.FirstOrDefault(p => p.PlayerId == target) ?? throw new ApiError(404, "Unknown opponent.");
            var name = type == 23 ? "レッスン講師" : type == 20 || type == 30 ? "CPU Lv." + target : "CPU";
            var b = CreateBattle(player, type, target, name, rival);
            if (type == 13) { player.FriendCalls.Remove(rival.PlayerId); rival.FriendCalls.Remove(player.PlayerId); }
            if (type == 20 || type == 30) b.Level = int.Parse(target);
            if (debug)
            {
                var random = new Random(b.Id);
                if (r.Query.ContainsKey("btl_dbg_shuffle"))
                    foreach (var s in new[] { b.First, b.After }) s.Stock = s.Stock.OrderBy(_ => random.Next()).ToList();
                // The energy asked for is dealt from the top of the deck as energy cards, part of the opening state.
                foreach (var (key, side) in new[] { ("1", b.First), ("2", b.After) })
                {
                    if (r.Query.TryGetValue("btl_user" + key + "_hp", out var hp) && int.TryParse(hp, out var h)) side.Hp = side.MaxHp = h;
                    if (r.Query.TryGetValue("btl_user" + key + "_energy", out var en) && int.TryParse(en, out var e))
                        for (; e > 0 && side.Stock.Count > 0; e--) { side.Energies.Add(side.Stock[0]); side.Stock.RemoveAt(0); }
                }
            }
            b.Opening = b.Before = Model(b, b.First.UserId);
            return Reply(b, Uid(player));
        }

        // The player moves first; the opponent is the CPU unless another player is named.
        public BattleState CreateBattle(Player player, int type, string target, string rivalName, Player rival = null)
        {
            var b = new BattleState { Id = Battles.Count + 1, Type = type, Target = target };
            b.First = Side(b, Uid(player), player.Name, false, 100);
            b.After = Side(b, rival != null ? Uid(rival) : 900000000 + b.Id, rival?.Name ?? rivalName, rival == null, 200);
            Battles[b.Id] = b;
            b.Opening = b.Before = Model(b, b.First.UserId);
            return b;
        }

        BattleSide Side(BattleState b, long user, string name, bool cpu, int fieldBase)
        {
            var side = new BattleSide { UserId = user, Name = name, Cpu = cpu, Base = fieldBase, Partner = "partner/partner_001_{0}.png" };
            var cards = Masters["master_cards"].Concat(Masters["master_cards"]).ToList();
            for (int i = 0; i < cards.Count; i++)
                side.Stock.Add(new BattleCard
                {
                    Select = fieldBase * 10 + i + 1, User = user, CardId = (int)cards[i]["1"], Cost = (int)cards[i]["12"], Power = (int)cards[i]["13"],
                    Skill = (int)cards[i]["18"],
                });
            return side;
        }

        // Deals three cards each, then the first turn starts.
        void StartBattle(BattleState b)
        {
            if (b.Started) return;
            b.Started = true;
            foreach (var s in new[] { b.First, b.After }) for (int i = 0; i < 3; i++) Draw(b, s);
            TurnStart(b, b.First);
        }

        JObject Command(Request r)
        {
            var b = FindBattle(r);
            var uid = Uid(r.Player);
            var command = r.Query.GetValueOrDefault("command");
            if (command == "refresh") return Reply(b, uid, true);
            if (b.Over || b.Closed) throw new ApiError(90001, "この対戦は終了しています。");
            b.Before = Model(b, uid);
            b.Logs = new JArray();
            var me = b.Side(uid);
            if (command == "start") StartBattle(b);
            else if (command == "give_up") GameOver(b, b.Other(me), 3);
            else if (command == "skip_cpu") { if (b.Side(b.TurnUser).Cpu) CpuTurn(b, b.Side(b.TurnUser)); }
            else
            {
                if (b.TurnUser != uid && command != "try_timeout") throw new ApiError(90001, "相手のターンです。");
                switch (command)
                {
                    case "turn_end": case "try_timeout": TurnEnd(b, b.Side(b.TurnUser)); break;
                    case "place": Place(b, me, r.Int("btl_place"), long.Parse(r.Query.GetValueOrDefault("select_id") ?? "0")); break;
                    case "attack": Attack(b, me, r.Int("btl_attacker"), r.Int("btl_place_target")); break;
                    case "trigger": Trigger(b, me, r.Int("btl_place"), r.Query); break;
                    case "lock":
                        var card = b.Fields.GetValueOrDefault(r.Int("btl_place")) ?? throw new ApiError(90001, "カードがありません。");
                        card.Locked = 1 - card.Locked;
                        break;
                    default: throw new ApiError(400, "Unknown command " + command + ".");
                }
            }
            if (b.Over) CountBattle(b); // once: no command reaches a battle that is over
            return Reply(b, uid);
        }

        // refresh answers the whole battle from its opening: the opening state and every log since.
        JObject Reply(BattleState b, long viewer, bool refresh = false)
        {
            var current = Model(b, viewer);
            current["logs"] = refresh ? b.History : b.Logs;
            return new JObject { ["battle"] = new JObject { ["current"] = current, ["snapshot"] = refresh ? b.Opening : b.Before } };
        }

        JObject Model(BattleState b, long viewer)
        {
            var fields = new JObject();
            foreach (var s in new[] { b.First, b.After })
                foreach (var n in Enumerable.Range(1, 7).Append(99))
                    fields[(s.Base + n).ToString()] = b.Fields.TryGetValue(s.Base + n, out var c) ? c.Json() : null;
            JObject User(BattleSide s) => new JObject
            {
                ["cpu"] = s.Cpu ? 1 : 0, ["rank"] = 1, ["user_name"] = s.Name, ["user_title"] = s.Title, ["name_path"] = "name/name_001.png", ["partner_path"] = s.Partner,
                ["voice_path"] = "", ["sleeve_id"] = 1, ["max_hp"] = s.MaxHp, ["hp"] = s.Hp,
                ["can_place_trigger"] = s.PlacedTrigger ? 0 : 1, ["can_place_energy"] = s.PlacedEnergy ? 0 : 1,
                ["stock"] = new JArray(s.Stock.Select(x => x.Json())),
                ["hands"] = new JArray(s.Hands.Select(x => x.Json(b.TurnUser == s.UserId && x.Cost <= s.Energy))),
                ["energies"] = new JArray(s.Energies.Select(x => x.Json())),
            };
            return new JObject
            {
                ["battle_id"] = b.Id.ToString(),
                ["common"] = new JObject
                {
                    ["battle_type"] = b.Type, ["self_user_id"] = viewer, ["first_user_id"] = b.First.UserId, ["after_user_id"] = b.After.UserId,
                    ["turn_user_id"] = b.TurnUser, ["afterwards_state"] = 0, ["turn_number"] = b.Turn, ["victory_reason"] = b.Victory, ["thinking_time"] = 60,
                },
                ["fields"] = fields, ["logs"] = new JArray(), ["log_history"] = b.History, ["first_user"] = User(b.First), ["after_user"] = User(b.After),
            };
        }

        // BattleCommand values of the client's log replay.
        const int TurnStartLog = 1, DrawLog = 2, SummonLog = 3, TriggerLog = 5, EnergyLog = 6, DestroyLog = 7, DamageLog = 8,
            GameOverLog = 29, ReturnLog = 30, StatusLog = 31, TurnEndLog = 89;

        static void Log(BattleState b, int action, JObject text)
        {
            var log = new JObject { ["action"] = action, ["id"] = b.History.Count + 1, ["text"] = text };
            b.Logs.Add(log);
            b.History.Add(log);
        }

        static JObject CardText(BattleCard c, int place = 0) => new JObject
        {
            ["user_id"] = c.User, ["select_id"] = c.Select, ["card_id"] = c.CardId, ["cost"] = c.Cost, ["power"] = c.Power, ["place"] = place, ["action_flg"] = 1,
        };

        static void Draw(BattleState b, BattleSide s)
        {
            if (s.Stock.Count == 0) return;
            var c = s.Stock[0];
            s.Stock.RemoveAt(0);
            s.Hands.Add(c);
            Log(b, DrawLog, CardText(c));
        }

        static void TurnStart(BattleState b, BattleSide s)
        {
            b.Turn++;
            b.TurnUser = s.UserId;
            s.PlacedTrigger = s.PlacedEnergy = false;
            foreach (var place in Enumerable.Range(s.Base + 1, 6).Where(b.Fields.ContainsKey)) { b.Fields[place].Sick = 0; b.Fields[place].Attack = place % 100 <= 3 ? 1 : 0; }
            Log(b, TurnStartLog, new JObject { ["user_id"] = s.UserId });
            if (s.Stock.Count > 0)
            {
                var c = s.Stock[0];
                s.Stock.RemoveAt(0);
                s.Energies.Add(c);
                Log(b, ReturnLog, new JObject { ["user_id"] = s.UserId, ["card_owner_user_id"] = s.UserId, ["select_id"] = c.Select, ["from"] = "deck", ["to"] = "energy" });
            }
            Draw(b, s);
        }

        static void TurnEnd(BattleState b, BattleSide s)
        {
            Log(b, TurnEndLog, new JObject { ["user_id"] = s.UserId });
            TurnStart(b, b.Other(s));
        }

        // Energy cards pay, each going back under the deck with its log.
        static void Pay(BattleState b, BattleSide s, int cost)
        {
            if (cost > s.Energy) throw new ApiError(90002, "エナジーが不足しています。");
            for (int i = 0; i < cost; i++)
            {
                var c = s.Energies[0];
                s.Energies.RemoveAt(0);
                s.Stock.Add(c);
                Log(b, ReturnLog, new JObject { ["user_id"] = s.UserId, ["card_owner_user_id"] = s.UserId, ["select_id"] = c.Select, ["from"] = "energy", ["to"] = "deck" });
            }
        }

        static void Place(BattleState b, BattleSide s, int place, long select)
        {
            var card = s.Hands.FirstOrDefault(c => c.Select == select) ?? throw new ApiError(90001, "手札にないカードです。");
            var slot = place - s.Base;
            if (slot < 1 || slot > 7 || b.Fields.ContainsKey(place)) throw new ApiError(90001, "そこには置けません。");
            if (slot == 7)
            {
                if (s.PlacedEnergy) throw new ApiError(90001, "このターンはもうエナジーを置けません。");
                s.PlacedEnergy = true;
                s.Hands.Remove(card);
                s.Energies.Add(card);
                Log(b, EnergyLog, CardText(card, place));
                return;
            }
            if (slot >= 4)
            {
                if (s.PlacedTrigger) throw new ApiError(90001, "このターンはもうトリガーを置けません。");
                s.PlacedTrigger = true;
            }
            else Pay(b, s, card.Cost);
            s.Hands.Remove(card);
            card.Sick = 1;
            card.Attack = 0;
            b.Fields[place] = card;
            Log(b, SummonLog, CardText(card, place).Also("from", "hands"));
        }

        static void Attack(BattleState b, BattleSide s, int from, int to)
        {
            var attacker = b.Fields.GetValueOrDefault(from);
            if (attacker == null || attacker.User != s.UserId || from % 100 > 3 || attacker.Attack <= 0) throw new ApiError(90001, "攻撃できません。");
            var foe = b.Other(s);
            if (to == foe.Base + 99)
            {
                if (b.Units(foe).Any()) throw new ApiError(90001, "ユニットがいるため直接攻撃できません。");
                attacker.Attack--;
                var damage = Math.Max(1, attacker.Power / 1000);
                foe.Hp = Math.Max(0, foe.Hp - damage);
                Log(b, DamageLog, new JObject { ["user_id"] = foe.UserId, ["attacker_place"] = from, ["defender_place"] = to, ["damage"] = damage });
                if (foe.Hp == 0) GameOver(b, s, 1);
                return;
            }
            var defender = b.Fields.GetValueOrDefault(to);
            if (defender == null || defender.User != foe.UserId || to % 100 > 3) throw new ApiError(90001, "攻撃対象がいません。");
            attacker.Attack--;
            Log(b, DamageLog, new JObject { ["user_id"] = foe.UserId, ["attacker_place"] = from, ["defender_place"] = to, ["damage"] = attacker.Power });
            ChangePower(b, defender, -attacker.Power);
            if (defender.Power <= 0)
            {
                b.Fields.Remove(to);
                Log(b, DestroyLog, new JObject { ["user_id"] = foe.UserId, ["place"] = to, ["select_id"] = defender.Select });
            }
        }

        static void ChangePower(BattleState b, BattleCard c, int by)
        {
            var before = c.Power;
            c.Power = Math.Max(0, c.Power + by);
            Log(b, StatusLog, new JObject { ["user_id"] = c.User, ["select_id"] = c.Select, ["parameter"] = "power", ["before"] = before, ["after"] = c.Power });
        }

        static void Trigger(BattleState b, BattleSide s, int place, Dictionary<string, string> query)
        {
            var card = b.Fields.GetValueOrDefault(place);
            if (card == null || card.User != s.UserId || place % 100 < 4 || place % 100 > 6 || card.Sick != 0 || card.Locked != 0)
                throw new ApiError(90001, "トリガーを使えません。");
            var candidates = b.Units(s).Select(p => b.Fields[p].Select).ToList();
            if (candidates.Count == 0) throw new ApiError(90001, "対象になるユニットがいません。");
            if (!query.TryGetValue("select_for_" + card.Select, out var chosen)) throw new ApiError(90000, "対象を選んでください。")
                { Extra = new JObject { ["select_id"] = card.Select, ["candidates"] = new JArray(candidates) } };
            var target = b.Units(s).Select(p => b.Fields[p]).FirstOrDefault(c => c.Select.ToString() == chosen) ?? throw new ApiError(90001, "選べない対象です。");
            Log(b, TriggerLog, CardText(card, place));
            ChangePower(b, target, 500);
            b.Fields.Remove(place);
            Log(b, DestroyLog, new JObject { ["user_id"] = s.UserId, ["place"] = place, ["select_id"] = card.Select });
        }

        // The CPU places the first hand card it can pay for on a free unit slot, attacks with each ready unit (the
        // weakest unit of the other side, else the player), then ends its turn; at level 0 it only ends its turn.
        static void CpuTurn(BattleState b, BattleSide cpu)
        {
            if (b.Level == 0) { TurnEnd(b, cpu); return; }
            var slot = Enumerable.Range(cpu.Base + 1, 3).FirstOrDefault(p => !b.Fields.ContainsKey(p));
            var card = cpu.Hands.FirstOrDefault(c => c.Cost <= cpu.Energy);
            if (slot != 0 && card != null) Place(b, cpu, slot, card.Select);
            var foe = b.Other(cpu);
            foreach (var from in b.Units(cpu).Where(p => b.Fields[p].Attack > 0).ToList())
            {
                if (b.Over) return;
                var target = b.Units(foe).OrderBy(p => b.Fields[p].Power).DefaultIfEmpty(foe.Base + 99).First();
                Attack(b, cpu, from, target);
            }
            if (!b.Over) TurnEnd(b, cpu);
        }

        // victory: 1 hp, 3 give-up; the log names the winner.
        static void GameOver(BattleState b, BattleSide winner, int victory)
        {
            b.Winner = winner.UserId;
            b.Victory = victory;
            Log(b, GameOverLog, new JObject { ["user_id"] = winner.UserId });
        }
    }

    static class JObjectExtensions
    {
        public static JObject Also(this JObject o, string key, string value) { o[key] = value; return o; }
    }
}
