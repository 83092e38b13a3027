/// <summary>
/// パートナー・衣装の解放状態（UserPartnerModel.Status / UserCostumeModel.Status）
/// </summary>
public static class UnlockType
{
	public const int Released = 1;	// 解放済み（1 以外はロック）
}
