/*
 * Data passed to BattleCardSkillDialog: the card and the skill that fired.
 */
namespace Battle
{
    public class BattleCardSkillDialogData : ReceivableDataBase
    {
        public MasterCardModel card;
        public MasterSkillModel skill;
    }
}
