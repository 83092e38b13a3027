/*
 * Owned sleeve record whose master entry is found by matching SleeveId against master sleeve Ids,
 * returning null when none match.
 */
using System.Runtime.Serialization;
using System.Linq;

// プレイヤー取得スリーブモデル
[System.Serializable]
public class UserCardSleeveModel
{
	[DataMember(Name = "sleeve_id")]
	public int SleeveId;
	[DataMember(Name = "enable")]
	public int Enable;
	// スリーブマスターモデル取得
	public MasterCardSleeveModel GetCardSleeveMaster()
	{
		var result = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCardSleeves.FirstOrDefault(x => x.Id == SleeveId);
		return result;
	}
}
