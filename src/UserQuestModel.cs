/*
 * Quest progress entry that resolves its quest and chapter masters on demand. ChapterId is not
 * serialized and stays 0 until SetChapterId is called.
 */
using System.Runtime.Serialization;
using System.Linq;

// ユーザーが持つ、クエスト情報モデル
[System.Serializable]
public class UserQuestModel
{
	[DataMember(Name = "quest_id")]
	public int QuestId;
	[DataMember(Name = "state")]
	public int State;
	[DataMember(Name = "img_path")]
	public string ImgPath;
	public int ChapterId;

	// マスターに定義されている章の番号をセットする
	public void SetChapterId()
	{
		// Stores the matched chapter's Id, which equals the quest master's ChapterId, but throws
		// if no chapter master has that Id or the quest itself is unknown.
		ChapterId = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterChapters.First(x => x.Id == GetQuestMaster().ChapterId).Id;
	}

	// マスター取得
	public MasterQuestModel GetQuestMaster()
	{
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterQuests.First(x => x.Id == QuestId);
	}

	// マスター取得
	public MasterChapterModel GetChapterMaster()
	{
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterChapters.First(x => x.Id == GetQuestMaster().ChapterId);
	}

	// ADVだけのクエストかどうか
	public bool IsPlayAdvOnly()
	{
		return GetQuestMaster().Type == 0;	// 0がADV、1がバトル
	}
}
