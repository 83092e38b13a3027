/*
 * Numbers every board slot for the match, indexes the slots by number, and pushes each turn's
 * battle state into the slots and their cards. FieldInit must run before any lookup. It numbers
 * slots from base 100 for whoever moves first and 200 for the other side, then builds fieldTable,
 * which GetField and OffSelectAll read. ActionUpdate finds each slot in BattleModel.fields by its
 * number as a string, updates status and card stats, and lights up actions only for the side whose
 * turn it is.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle {
  public class FieldManager : SingletonMonoBehaviour<FieldManager> {
    [SerializeField] private FieldController[] playerFields;
    [SerializeField] private FieldController playerEnergyField;
    [SerializeField] private FieldController playerTarget;
    [SerializeField] private FieldController[] enemyFields;
    [SerializeField] private FieldController enemyEnergyField;
    [SerializeField] private FieldController enemyTarget;

    private Dictionary<int, FieldController> fieldTable;

    public FieldController[] PlayerFields {
      get { return playerFields; }
    }

    public FieldController PlayerEnergyField {
      get { return playerEnergyField; }
    }

    public FieldController PlayerTarget {
      get { return playerTarget; }
    }

    public FieldController[] EnemyFields {
      get { return enemyFields; }
    }

    public FieldController EnemyEnergyField {
      get { return enemyEnergyField; }
    }

    public FieldController EnemyTarget {
      get { return enemyTarget; }
    }

    public void FieldInit(bool isSelfFirst) {
      // The i-th slot gets base + 1 + i, energy gets base + 7 and the player target gets base +
      // 99. Going first, the player gets 101 onward, 107 and 199, and the enemy 201 onward, 207
      // and 299. The first three array entries therefore become attack slots and the next three
      // trigger slots.
      var playerFieldBase = isSelfFirst ? 100 : 200;
      for (var i = 0; i < PlayerFields.Length; i++) {
        PlayerFields[i].SetFieldNumber(playerFieldBase + 1 + i, true);
      }

      PlayerEnergyField.SetFieldNumber(playerFieldBase + 7, true);
      PlayerTarget.SetFieldNumber(playerFieldBase + 99, true);

      var enemyFieldBase = !isSelfFirst ? 100 : 200;
      for (var i = 0; i < EnemyFields.Length; i++) {
        EnemyFields[i].SetFieldNumber(enemyFieldBase + 1 + i, false);
      }

      EnemyEnergyField.SetFieldNumber(enemyFieldBase + 7, false);
      EnemyTarget.SetFieldNumber(enemyFieldBase + 99, false);

      BattleManager.Instance.FieldSelector.Reset();

      var objects = new List<FieldController>();
      objects.AddRange(PlayerFields);
      objects.Add(PlayerEnergyField);
      objects.Add(PlayerTarget);
      objects.AddRange(EnemyFields);
      objects.Add(EnemyEnergyField);
      objects.Add(EnemyTarget);
      // ToDictionary throws if two slots share a number, for example when the same controller is
      // listed twice.
      fieldTable = objects.ToDictionary(x => x.fieldNumber, x => x);
    }

    public void ActionUpdate(BattleModel battle, bool isSelfTurn) {
      for (var i = 0; i < PlayerFields.Length; ++i) {
        var cardStatus = GetFieldByBattleModel(PlayerFields[i].fieldNumber, battle);
        // Slots with no entry in the model are skipped and keep their previous status.
        if (cardStatus == null) {
          continue;
        }

        PlayerFields[i].UpdateCardStatus(cardStatus);
        var playerCard = CardManager.Instance.GetPlayerCard(cardStatus.selectId);
        if (playerCard == null) {
          continue;
        }

        // The card is found by the status's selectId, and its action flag, cost and power are
        // copied from that status.
        playerCard.isActionFlag = cardStatus.CanPlace;
        playerCard.SetStatus(cardStatus.cost, cardStatus.power);
        // Only the side whose turn it is gets highlights, and the other side is switched off.
        if (isSelfTurn) {
          PlayerFields[i].OnAction(playerCard.GetElementColor());
        } else {
          PlayerFields[i].OffAction();
        }
      }

      for (var i = 0; i < EnemyFields.Length; ++i) {
        var cardStatus = GetFieldByBattleModel(EnemyFields[i].fieldNumber, battle);
        if (cardStatus == null) {
          continue;
        }

        EnemyFields[i].UpdateCardStatus(cardStatus);
        var enemyCard = CardManager.Instance.GetEnemyCard(cardStatus.selectId);
        if (enemyCard == null) {
          continue;
        }

        enemyCard.isActionFlag = cardStatus.CanPlace;
        enemyCard.SetStatus(cardStatus.cost, cardStatus.power);
        if (!isSelfTurn) {
          EnemyFields[i].OnAction(enemyCard.GetElementColor());
        } else {
          EnemyFields[i].OffAction();
        }
      }
    }

    public void ActionReset() {
      for (var i = 0; i < PlayerFields.Length; ++i) {
        PlayerFields[i].OffAction();
      }

      for (var i = 0; i < EnemyFields.Length; ++i) {
        EnemyFields[i].OffAction();
      }
    }

    public void FieldReset() {
      // Works like ActionReset, and also resets the player's card selectors through CardManager.
      CardManager.Instance.PlayerCardsSerecterReset();
      for (var i = 0; i < PlayerFields.Length; ++i) {
        PlayerFields[i].OffAction();
      }

      for (var i = 0; i < EnemyFields.Length; ++i) {
        EnemyFields[i].OffAction();
      }
    }

    public void OffSelectAll() {
      foreach (var field in fieldTable.Values) {
        field.OffSelect();
      }
    }

    public void FieldSelectionMode(BattleCardItem card) {
      if (card.isSelf) {
        BattleManager.Instance.FieldSelector.Reset();
        var cost = card.GetCost();
        var energyCount = BattleManager.Instance.GetEnergy(true).Count;
        // A cost above the own energy count switches the selector to trigger mode; otherwise it
        // uses card mode. For example, cost 4 with 3 energy calls SelectTrigger.
        if (cost > energyCount) {
          BattleManager.Instance.FieldSelector.SelectTrigger();
        } else {
          BattleManager.Instance.FieldSelector.SelectCard();
        }
      }
    }

    public FieldController GetField(int fieldNumber) {
      // Unknown numbers return null, which the field-id overloads in Effect log as an error.
      return fieldTable.GetValueOrDefault(fieldNumber, null);
    }

    public FieldController GetField(BattleCardItem card) {
      if (card == null) {
        return null;
      }

      // Finds the slot holding this exact card instance, or returns null when no slot does.
      return fieldTable
        .Values
        .Where((x) => x.card != null)
        .FirstOrDefault((x) => x.card == card);
    }

    private static CardStatus GetFieldByBattleModel(int fieldNumber, BattleModel battle) {
      // Model fields are keyed by the field number's decimal string, so 101 is looked up as 101 in
      // text form.
      return GetFieldByBattleModel(fieldNumber.ToString(), battle);
    }

    private static CardStatus GetFieldByBattleModel(string fieldNumber, BattleModel battle) {
      return battle.fields.GetValueOrDefault(fieldNumber, null);
    }

    public FieldController GetPlayer(bool isSelf) {
      return isSelf ? PlayerTarget : EnemyTarget;
    }
  }
}
