/// <summary>
/// クエスト／パートナークエストの State。値は Const.STATE_* と同じ、4 は一覧から外す終了状態。
/// </summary>
public enum StateType
{
	CLEAR = 2,	// クリア済み
	FINISH = 4,	// 終了（SoloStoryListPage でも除外）
}
