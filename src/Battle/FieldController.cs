/*
 * Represents one board slot: its number, side, card and slot kind, plus the visuals driven by
 * server card status. SetFieldNumber must run first. It derives the slot kind from the number and
 * caches the transform; until then trans is null and locate keeps its default value.
 * UpdateCardStatus copies the status flags that CanAttack, CanUseTrigger and the lock widgets
 * read. OnAction and OffAction then show the summon circle for attack slots or the card selector
 * for trigger slots.
 */
using UnityEngine;

namespace Battle {
  public class FieldController : MonoBehaviour {
    [SerializeField] private int _fieldNumber;
    [SerializeField] private GameObject _selector;
    [SerializeField] private EffectSummon _effectSummon;
    [SerializeField] private SummonSickLock summonSickLock;
    [SerializeField] private UserTriggerLock userTriggerLock;
    private bool _isSelf;
    private BattleCardItem _card;

    private Transform _trans;
    private bool _isActionSelect;
    private bool _isSelect;
    private CardLocate locate;
    private int attackNumber;

    public void SetFieldNumber(int fieldNumber, bool isSelf) {
      _fieldNumber = fieldNumber;
      _isSelf = isSelf;
      _trans = this.gameObject.transform;

      // The slot kind comes from the offset on either side's hundred base: 1 to 3 is attack, 4 to
      // 6 trigger, 7 energy and 99 player. For example, 205 is a trigger slot. Any other number
      // leaves locate unchanged.
      if ((_fieldNumber >= 101 && _fieldNumber <= 103) ||
          (_fieldNumber >= 201 && _fieldNumber <= 203)) {
        locate = CardLocate.Attack;
      } else if ((_fieldNumber >= 104 && _fieldNumber <= 106) ||
                 (_fieldNumber >= 204 && _fieldNumber <= 206)) {
        locate = CardLocate.Trigger;
      } else if (_fieldNumber == 107 || _fieldNumber == 207) {
        locate = CardLocate.Energy;
      } else if (_fieldNumber == 199 || _fieldNumber == 299) {
        locate = CardLocate.Player;
      }

      // This runs after locate is set, because the lock widget is initialised only for trigger
      // slots.
      InitializeUserTriggerLock();
    }

    /// <summary>
    /// Clears the card and every status flag, hides both locks and removes the slot's highlight.
    /// </summary>
    public void Reset() {
      _card = null;
      UpdateCardStatus(null);
      OffAction();
    }

    public void OnSelector() {
      // The selector appears only on slots marked isSelect, while turning it off needs no such
      // check.
      if (_isSelect && _selector != null) {
        _selector.SetActive(true);
      }
    }

    public void OffSelector() {
      if (_selector != null) {
        _selector.SetActive(false);
      }
    }

    /// <summary>
    /// Attack slots show the coloured summon circle only while they can attack, and hide it
    /// otherwise. Trigger slots highlight their card only while the trigger is usable. Energy and
    /// player slots are left untouched.
    /// </summary>
    public void OnAction(Color elementColor) {
      if (locate == CardLocate.Attack) {
        if (_effectSummon != null) {
          if (CanAttack) {
            _effectSummon.OnEffect(elementColor);
          } else {
            _effectSummon.OffEffect();
          }
        }
      } else if (locate == CardLocate.Trigger) {
        if (_card != null) {
          if (CanUseTrigger) {
            _card.OnSelector();
          } else {
            _card.OffSelector();
          }
        }
      }
    }

    public void OffAction() {
      if (locate == CardLocate.Attack) {
        if (_effectSummon != null) {
          _effectSummon.OffEffect();
        }
      } else if (locate == CardLocate.Trigger) {
        if (_card != null) {
          _card.OffSelector();
        }
      }
    }

    public void OnSelect() {
      if (_effectSummon != null) {
        _effectSummon.OnSelect();
      }
    }

    public void OffSelect() {
      if (_effectSummon != null) {
        _effectSummon.OffSelect();
      }
    }

    public void SetCard(BattleCardItem card) {
      _card = card;
    }

    public int fieldNumber {
      get { return _fieldNumber; }
      set { _fieldNumber = value; }
    }

    public bool isSelf {
      get { return _isSelf; }
      set { _isSelf = value; }
    }

    public bool isSelect {
      get { return _isSelect; }
      set { _isSelect = value; }
    }

    public BattleCardItem card {
      get { return _card; }
    }

    public Transform trans {
      get { return _trans; }
      set { _trans = value; }
    }

    public bool isActionSelect {
      get { return _isActionSelect; }
      set { _isActionSelect = value; }
    }

    public CardLocate GetLocate() {
      return locate;
    }

    /// <summary>
    /// A trigger skill counts as usable here only when its Timing is the literal on_trigger_use.
    /// </summary>
    private bool IsAvailableSkill {
      get {
        if (card == null) {
          return false;
        }

        var skill = card.GetMasterCard().GetMasterTriggerSkill();
        return skill != null && skill.Timing == "on_trigger_use";
      }
    }

    private bool CanUserLockSkill {
      get {
        if (card == null) {
          return false;
        }

        var skill = card.GetMasterCard().GetMasterTriggerSkill();
        return skill != null && skill.CanUserLock;
      }
    }

    public bool SummonSick { get; private set; }
    public bool IsUserTriggerLocked { get; private set; }
    public bool IsPermTrigger { get; private set; }
    public bool CanForceDirect { get; private set; }

    /// <summary>
    /// A card can go only into an empty attack, trigger or energy slot on the player's own side;
    /// player slots never accept one.
    /// </summary>
    public bool CanPlace {
      get {
        return isSelf
               && card == null
               && (GetLocate() == CardLocate.Attack
                   || GetLocate() == CardLocate.Trigger
                   || GetLocate() == CardLocate.Energy);
      }
    }

    /// <summary>
    /// attackNumber comes from the last status update, and a null status resets it to 0, which
    /// blocks attacks.
    /// </summary>
    public bool CanAttack {
      get { return isSelf && attackNumber > 0 && card != null && GetLocate() == CardLocate.Attack; }
    }

    /// <summary>
    /// Enemy slots take damage when they are an occupied attack slot or the enemy player slot
    /// itself.
    /// </summary>
    public bool CanDamage {
      get {
        return !isSelf &&
               ((card != null && GetLocate() == CardLocate.Attack) || GetLocate() == CardLocate.Player);
      }
    }

    /// <summary>
    /// Summon sickness, a user lock or a permanent trigger each block use, even on an own trigger
    /// slot holding an eligible card.
    /// </summary>
    public bool CanUseTrigger {
      get {
        return isSelf && GetLocate() == CardLocate.Trigger && IsAvailableSkill && !SummonSick &&
               !IsUserTriggerLocked && !IsPermTrigger;
      }
    }

    /// <summary>
    /// A null status, as from Reset or a missing entry, zeroes everything and hides both lock
    /// widgets. Otherwise the flags are copied and the widgets refreshed.
    /// </summary>
    public void UpdateCardStatus(CardStatus cardStatus) {
      if (cardStatus == null) {
        attackNumber = 0;
        SummonSick = false;
        IsUserTriggerLocked = false;
        IsPermTrigger = false;
        CanForceDirect = false;
        HideSummonSickLock();
        HideUserTriggerLock();
      } else {
        attackNumber = cardStatus.attackNumber;
        SummonSick = cardStatus.SummonSick;
        IsUserTriggerLocked = cardStatus.IsUserTriggerLocked;
        IsPermTrigger = cardStatus.IsPermTrigger;
        CanForceDirect = cardStatus.CanForceDirect;
        UpdateSummonSickLock();
        UpdateUserTriggerLock();
      }
    }

    public void UpdateCardStatus() {
      var cardStatus = BattleManager.Instance.GetFieldCardStatus(fieldNumber);
      UpdateCardStatus(cardStatus);
    }

    private void UpdateSummonSickLock() {
      if (locate != CardLocate.Trigger || summonSickLock == null) {
        return;
      }

      // The lock shows while the card is summon sick. Otherwise it is unlocked only during the
      // player's own turn and left as it was in the opponent's turn.
      if (SummonSick) {
        summonSickLock.Lock();
      } else if (BattleManager.Instance.IsSelfTurn) {
        summonSickLock.Unlock();
      }
    }

    private void HideSummonSickLock() {
      if (locate != CardLocate.Trigger || summonSickLock == null) {
        return;
      }

      summonSickLock.Hide();
    }

    private void InitializeUserTriggerLock() {
      if (locate != CardLocate.Trigger || userTriggerLock == null) {
        return;
      }

      userTriggerLock.Initialize(fieldNumber);
    }

    private void UpdateUserTriggerLock() {
      if (locate != CardLocate.Trigger || userTriggerLock == null) {
        return;
      }

      // Cards whose trigger skill cannot be user-locked hide the widget. For other cards the
      // widget follows IsUserTriggerLocked.
      if (!CanUserLockSkill) {
        HideUserTriggerLock();
      } else if (IsUserTriggerLocked) {
        userTriggerLock.Lock();
      } else {
        userTriggerLock.Unlock();
      }
    }

    private void HideUserTriggerLock() {
      if (locate != CardLocate.Trigger || userTriggerLock == null) {
        return;
      }

      userTriggerLock.Hide();
    }
  }
}
