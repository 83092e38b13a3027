// 親から受信するデータ
public class CardCardPowerupPageData : ReceivableDataBase {
	/// <summary>
	/// Holds one EvolutionsCardModel, with its Num, UsedNum and isSelected values.
	/// </summary>
	public EvolutionsCardModel eCardModel;
}
