using System.Linq;
using UnityEngine;
using Xunit;

// The battle: created and started from the AI battle page, played by taps on the board, ended and closed.
[Collection("engine")]
public class BattleTests
{
    [Fact]
    public void AnAiBattleIsPlayedThenGivenUp()
    {
        using var server = StartTests.Boot();
        Journey.AtHome(server, _ => { });
        Journey.StartAiBattle(_ => { });
        var battle = server.Battles.Values.Single();
        Assert.Equal((20, 1, 4, 1), (battle.Type, battle.Level, battle.First.Hands.Count, Battle.BattleManager.Instance.GetEnergy(true).Count));

        Journey.Place(1001, 101);
        Assert.Equal((3, 0), (battle.First.Hands.Count, battle.First.Energy));
        Assert.Equal((1001L, 0), (Journey.Field(101).card.selectId, Battle.BattleManager.Instance.GetEnergy(true).Count));

        Journey.TapButton("btn_turnend");
        Journey.MyTurn(_ => { });
        Assert.Equal((3, 2001L), (Journey.Current.common.turnNumber, Journey.Field(201).card.selectId));

        Journey.Attack(101, 201);
        Assert.False(battle.Fields.ContainsKey(201));
        Assert.Null(Journey.Field(201).card);

        Journey.GiveUp();
        Journey.BattleUntil(() => EngineHost.ActiveScene == "Home", "Home");
        Player.Wait<HomePage>();
        Assert.Equal((3, battle.After.UserId, true), (battle.Victory, battle.Winner, battle.Closed));
    }
}
