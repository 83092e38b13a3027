/// <summary>
/// ミッション種別（UserMissionModel.Type、タブ順 1〜3）
/// </summary>
public static class Mission
{
	public static class Type
	{
		public const int Weekly = 2;	// 期限付き。Const では MISSION_TYPE_DAILY
	}
}
