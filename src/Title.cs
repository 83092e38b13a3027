/// <summary>
/// 称号（MasterTitleModel.BeforeAfterFlg）
/// </summary>
public static class Title
{
	public static class BeforeAfterFlg
	{
		public const int Before = Const.TITLE_FLAG_BEFORE;	// 1: 前に付く称号
		public const int After = Const.TITLE_FLAG_AFTER;	// 2: 後に付く称号
	}
}
