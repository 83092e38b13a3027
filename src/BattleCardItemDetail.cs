/*
 * Compact battle card view that adds the card name and the attack and trigger skill texts to the
 * base card visuals, loading the small image size.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleCardItemDetail : CardItemBase
{
	[SerializeField] private Text _name;
	[SerializeField] private Text _attack;
	[SerializeField] private Text _trigger;

	public BattleCardItemDetail()
	{
	}

	protected override ImageSize GetImageSize()
	{
		return ImageSize.S;
	}

	public override void SetInformation(MasterCardModel card, DisplayType displayType = DisplayType.Unspecified, bool displayOptional = true)
	{
		// Passing false skips the base class's owned-card pass: no lookup, count, leader or
		// gray-out.
		base.SetInformation(card, displayType, false);

		_name.text = card.Name;
		SetSkillDescriptionText(_attack, card.GetMasterAttackSkill());
		SetSkillDescriptionText(_trigger, card.GetMasterTriggerSkill());
	}
}
