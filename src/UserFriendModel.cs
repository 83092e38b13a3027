/*
 * Friend entry that inherits every profile field and lookup of UserCommonModel and adds relation
 * status, last login and display text. Two predicates map Status onto whether the entry belongs in
 * the follow list or the follower list.
 */
using System.Runtime.Serialization;

// プレイヤーが持つ、フレンド関係のモデル
[System.Serializable]
public class UserFriendModel : UserCommonModel
{
	[DataMember(Name = "status")]
	public int Status;
	[DataMember(Name = "last_login")]
	public string LastLogin;
	[DataMember(Name = "is_call")]
	public bool IsCall;
	[DataMember(Name = "title")]
	public string Title;
	[DataMember(Name = "rank")]
	public string Rank;
	// 表示すべきかどうか(相手がフォロー中)
	public bool IsDisplayFollow()
	{
		bool result = false;
		// Mutual counts for both lists. A Status outside the four enum cases leaves result false.
		switch (Status)
		{
			case (int)FriendStatus.None:
			case (int)FriendStatus.Follower:
				result = false;
				break;
			case (int)FriendStatus.Follow:
			case (int)FriendStatus.Mutual:
				result = true;
				break;
		}
		return result;
	}
	// 表示すべきかどうか(相手からフォローされている)
	public bool IsDisplayFollower()
	{
		bool result = false;
		switch (Status)
		{
			case (int)FriendStatus.None:
			case (int)FriendStatus.Follow:
				result = false;
				break;
			case (int)FriendStatus.Follower:
			case (int)FriendStatus.Mutual:
				result = true;
				break;
		}
		return result;
	}
}
