/*
 * Data passed to BattleCurrentCardDetailDialog: the battle card to show.
 */
namespace Battle
{
    public class BattleCurrentCardDetailDialogData : ReceivableDataBase
    {
        public BattleCardItem card;
    }
}
