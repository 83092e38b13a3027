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
        Journey.ReachHome(server, _ => { });
        server.Players.Values.Single().PlayerId = "5000000001"; // a user id past 32 bits, the turn's too
        Journey.StartAiBattle(_ => { });
        var battle = server.Battles.Values.Single();
        Assert.True(Battle.BattleManager.Instance.IsSelfTurn);
        // At the start the first player holds four cards and has one energy, and the client shows
        // that same single energy.
        Assert.Equal((20, 1, 4, 1), (battle.Type, battle.Level, battle.First.Hands.Count, Battle.BattleManager.Instance.GetEnergy(true).Count));

        Journey.Place(1001, 101);
        // Placing card 1001 spends the one energy, so the hand goes from 4 to 3 cards and the
        // energy from 1 to 0.
        Assert.Equal((3, 0), (battle.First.Hands.Count, battle.First.Energy));
        Assert.Equal((1001L, 0), (Journey.Field(101).card.selectId, Battle.BattleManager.Instance.GetEnergy(true).Count));

        Journey.TapButton("btn_turnend");
        Journey.MyTurn(_ => { });
        Assert.Equal((3, 2001L), (Journey.Current.common.turnNumber, Journey.Field(201).card.selectId));
        Assert.Null(Object.FindObjectOfType<Battle.BattleInEffect>()); // its end particle played out and it destroyed itself

        // A direct attack is refused while a rival unit stands; the unit keeps its attack.
        Journey.Attack(101, 299);
        Assert.Equal("ユニットがいるため直接攻撃できません。", Journey.BattleMessage());
        Assert.Equal(1, battle.Fields[101].Attack);
        // Attacking the rival unit removes slot 201 from the server's fields and empties the
        // client's slot as well.
        Journey.Attack(101, 201);
        Assert.False(battle.Fields.ContainsKey(201));
        Assert.Null(Journey.Field(201).card);

        Journey.GiveUp();
        Journey.BattleUntil(() => EngineHost.ActiveScene == "Home", "Home");
        Player.Wait<HomePage>();
        // Giving up ends the battle with the second player as winner and the battle closed.
        Assert.Equal((3, battle.After.UserId, true), (battle.Victory, battle.Winner, battle.Closed));
    }

    [Fact]
    public void ErrorsShowTheirMessagesAndATriggerAsksForItsTarget()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        Journey.StartAiBattle(_ => { });
        var battle = server.Battles.Values.Single();
        // Card 1003 costs more than the energy left on a unit slot, so the message is shown and
        // nothing is placed.
        Journey.Place(1003, 101);
        Assert.Equal("エナジーが不足しています。", Journey.BattleMessage());
        Journey.Place(1003, 104);
        Journey.Place(1001, 101);
        // Slot 104 already holds a trigger this turn, so the second trigger on 105 is refused.
        Journey.Place(1005, 105);
        Assert.Equal("このターンはもうトリガーを置けません。", Journey.BattleMessage());
        Journey.TapButton("btn_turnend");
        Journey.MyTurn(_ => { });

        var lockIcon = Journey.Field(104).GetComponentInChildren<Battle.UserTriggerLock>();
        // The lock icon toggles: the first tap locks the trigger on both server and client, the
        // second tap unlocks it.
        Journey.TapBoard(lockIcon);
        Journey.Settle();
        Assert.Equal((1, true, Battle.UserTriggerLock.LockStatus.Lock), (battle.Fields[104].Locked, Journey.Field(104).IsUserTriggerLocked, lockIcon.Status));
        Assert.False(Journey.Field(104).CanUseTrigger);
        Journey.TapBoard(lockIcon);
        Journey.Settle();
        Assert.Equal((0, true), (battle.Fields[104].Locked, Journey.Field(104).CanUseTrigger));
        Journey.TapBoard(Journey.Field(104));
        Journey.Confirm();
        // Using the trigger asks for a target, so card 1001 is marked as selected before the board
        // tap picks it.
        Assert.True(Battle.CardManager.Instance.GetPlayerCard(1001).isSelect);
        Journey.TapBoard(Journey.Field(101));
        Journey.Settle();
        // The trigger's effect gives unit 1001 a power of 1500, and server and client must agree;
        // the used trigger then leaves slot 104.
        Assert.Equal((1500, 1500), (battle.Fields[101].Power, Battle.CardManager.Instance.GetPlayerCard(1001).GetPower()));
        Assert.False(battle.Fields.ContainsKey(104));
        Assert.Contains(EngineHost.Logs, l => l.Contains("command=trigger&btl_place=104&select_for_1003=1001"));
    }
}
