/// <summary>
/// UserGachaModel.Type（GachaKinds）。値は Const.GACHA_TYPE_* と同じ。
/// </summary>
public enum UserGachaType
{
	Daily = 1,	// ガチャ（MP・通常／レア）。2 はデッキ
}
