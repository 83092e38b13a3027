/*
 * Partner story progress entry. GetQuestMaster throws when no partner quest master matches
 * QuestId, and IsPlayAdvOnly returns false for every instance.
 */
using System.Runtime.Serialization;
using System.Linq;

// ユーザーが持つパートナーストーリー情報モデル
[System.Serializable]
public class UserPartnerQuestModel
{
	[DataMember(Name = "quest_id")]
	public int QuestId;
	[DataMember(Name = "state")]
	public int State;
	[DataMember(Name = "img_path")]
	public string ImgPath;

	// マスター取得
	public MasterPartnerQuestModel GetQuestMaster()
	{
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterPartnerQuests.First(x => x.Id == QuestId);
	}

	// ADVだけのクエストかどうか
	public bool IsPlayAdvOnly()
	{
		return false;
	}
}
