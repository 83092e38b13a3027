/*
 * Owned costume record with a status value. Its master lookup uses First, so it throws when no
 * costume master has the same Id.
 */
using System.Runtime.Serialization;
using System.Linq;

// プレイヤー取得した衣装モデル
[System.Serializable]
public class UserCostumeModel
{
	[DataMember(Name = "costume_id")]
	public int CostumeId;
	[DataMember(Name = "status")]
	public int Status;
	// 衣装マスターモデル取得
	public MasterCostumeModel GetCostumeMaster()
	{
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterPartnerCostumes.First(x => x.Id == CostumeId);
	}
}
