/*
 * Owned title record. Its master lookup uses First, so an unknown TitleId throws.
 */
using System.Runtime.Serialization;
using System.Linq;

// ユーザー取得称号モデル
[System.Serializable]
public class UserTitleModel
{
	[DataMember(Name = "title_id")]
	public int TitleId;
	[DataMember(Name = "created_at")]
	public int CreatedAt;
	// マスター取得
	public MasterTitleModel GetTitleMaster()
	{
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterTitles.First(x => x.Id == TitleId);
	}
}
