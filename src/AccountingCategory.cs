/// <summary>
/// UserCurrencyModel.Type。値はアイテムタイプ（Const.ITEM_TYPE_*）と共通。
/// </summary>
public enum AccountingCategory
{
	Gem = 21,	// ジェム（Const.ITEM_TYPE_BOTH_CURRENCY）
}
