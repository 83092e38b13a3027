/*
 * Owned partner record. Its master lookup uses FirstOrDefault, so an unknown PartnerId yields null
 * instead of an exception.
 */
using System.Runtime.Serialization;
using System.Linq;

// プレイヤー取得パートナーモデル
[System.Serializable]
public class UserPartnerModel
{
	[DataMember(Name = "partner_id")]
	public int PartnerId;
	[DataMember(Name = "status")]
	public int Status;
	// パートナーマスターモデル取得
	public MasterPartnerModel GetPartnerMaster()
	{
		var result = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterPartners.FirstOrDefault(x => x.Id == PartnerId);
		return result;
	}
}
