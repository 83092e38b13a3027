using System.Linq;
using UnityEngine;
using Xunit;

// Debug battles: the debug dialog's settings in the create URL, and a battle played offline from a saved reply.
[Collection("engine")]
public class DebugBattleTests
{
    [Fact]
    public void TheDebugDialogsSettingsShapeTheBattle()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        Journey.StartDebugBattle(5, 2, 3, _ => { }, shuffle: true);
        var battle = server.Battles.Values.Single();
        Assert.Equal((30, 5, 2, 4), (battle.Type, battle.First.MaxHp, battle.After.Hp, battle.First.Energy));
        var m = Battle.BattleManager.Instance;
        Assert.Equal((5, 2, 4), (m.GetHP(true).Value, m.GetHP(false).Value, m.GetEnergy(true).Count));
        Assert.Contains(EngineHost.Logs, l => l.Contains("battle/createdebug/30/1?btl_dbg_shuffle=1&btl_user1_hp=5&btl_user2_hp=2&btl_user1_energy=3&btl_user2_energy=0&mode=pid&"));

        // The shuffled deck is not in its plain order; the energy a unit pays leaves the board as it leaves the server.
        var deck = battle.First.Stock.Select(c => c.Select).ToList();
        Assert.NotEqual(deck.OrderBy(x => x), deck);
        var unit = battle.First.Hands.First(c => c.Cost <= battle.First.Energy);
        Journey.Place(unit.Select, 101);
        Assert.Equal((battle.First.Energy, battle.First.Stock.Count), (m.GetEnergy(true).Count, m.GetDeck(true).Count));

        Journey.GiveUp();
        Journey.BattleUntil(() => EngineHost.ActiveScene == "Home", "Home");
        Player.Wait<HomePage>();
    }

    [Fact]
    public void AnOfflineBattlePlaysTheSavedReply()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        EngineHost.LoadScene("BattleLocal");
        Journey.MyTurn(_ => { });
        Assert.Equal(("local", 4, 3), (UserDataRepository.Instance.battleId, Battle.CardManager.Instance.GetHandCardsCount(true), Battle.BattleManager.Instance.GetHP(true).Value));
        Assert.Empty(server.Battles);
    }
}
