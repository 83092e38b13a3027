/// <summary>
/// UserMissionModel.State。値は Const.MISSION_STATE_* と同じ。
/// </summary>
public enum MissionState
{
	Need_Release = 0,	// 未開放
	Need_Start = 1,	// 新規
	InProgress = 2,	// 進行中
	Completed = 3,	// 達成済み(未受取)
	Received = 4,	// 報酬受け取り済
}
