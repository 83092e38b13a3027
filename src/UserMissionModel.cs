/*
 * Mission entry from the API whose predicates group MissionState values for display and receiving.
 */
using System.Runtime.Serialization;

// ユーザのミッション情報モデル
[System.Serializable]
public class UserMissionModel
{
	[DataMember(Name = "type")]
	public int Type;
	[DataMember(Name = "mission_id")]
	public int MissionId;
	[DataMember(Name = "name")]
	public string Name;
	[DataMember(Name = "img_path")]
	public string ImgPath;
	[DataMember(Name = "content")]
	public string Content;
	[DataMember(Name = "clear_number")]
	public int ClearNumber;
	[DataMember(Name = "exec_number")]
	public int ExecNumber;
	[DataMember(Name = "state")]
	public int State;
	[DataMember(Name = "item_type")]
	public int ItemType;
	[DataMember(Name = "item_id")]
	public int ItemId;
	[DataMember(Name = "num")]
	public int Num;
	[DataMember(Name = "item_img_path")]
	public string ItemImgPath;
	[DataMember(Name = "end_datetime")]
	public string EndDatetime;

	// クリア対象であるかどうかを返す
	public bool IsClear()
	{
		// True for both Completed and Received, so a mission whose reward was already taken still
		// counts as cleared.
		return State == (int)MissionState.Completed || State == (int)MissionState.Received;
	}

	// まだ解放されていないか
	public bool IsNotRelease()
	{
		return State == (int)MissionState.Need_Release;
	}

	// ミッション受取可能であるか
	public bool CanReceive()
	{
		// Only Completed qualifies, so an entry already in the Received state returns false.
		return State == (int)MissionState.Completed;
	}

	// 実行中か
	public bool IsRunning()
	{
		// Need_Start counts as running, together with InProgress.
		return State == (int)MissionState.InProgress || State == (int)MissionState.Need_Start;
	}

}
