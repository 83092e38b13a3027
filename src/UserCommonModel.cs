/*
 * Player profile fields filled from API names, with lookups that resolve level, leader card,
 * titles, partner and costume from the master data repository on every call, without caching.
 */
using System.Linq;
using System.Runtime.Serialization;

// プレイヤー基本情報モデル
#pragma warning disable 0649
[System.Serializable]
public class UserCommonModel
{
	[DataMember(Name = "name")]
	public string Name;
	[DataMember(Name = "exp")]
	public int Exp;
	[DataMember(Name = "before_title_id")]
	public int BeforeTitleId;
	[DataMember(Name = "after_title_id")]
	public int AfterTitleId;
	[DataMember(Name = "partner_id")]
	public int PartnerId;
	[DataMember(Name = "costume_id")]
	public int CostumeId;
	[DataMember(Name = "leader_card_id")]
	public int LeaderCardId;
	[DataMember(Name = "player_id")]
	public string PlayerId;
	[DataMember(Name = "rank_img_path")]
	public string RankImgPath;
	[DataMember(Name = "deck_id")]
	public int DeckId;
	[DataMember(Name = "tutorial")]
	public int Tutorial;

	// ユーザーレベルの取得
	public MasterUserLevelModel GetUserLevelMaster()
	{
		// Returns the last entry, in list order, whose TotalExp is at most Exp. For example,
		// entries 0, 100 and 250 with Exp 120 give the 100 entry, and the result is null if none
		// qualify.
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterUserLevels.LastOrDefault(x => x.TotalExp <= Exp);
	}

	// リーダーカード情報マスター取得
	public MasterCardModel GetLeaderCardMaster()
	{
		// First throws when no master card matches, unlike the title lookups, which fall back to
		// an empty string.
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.First(x => x.CardId == LeaderCardId);
	}

	// 称号情報(前)の取得
	public string GetBeforeTitleString()
	{
		var master = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterTitles.FirstOrDefault(x => x.Id == BeforeTitleId);
		return master != null ? master.Title : string.Empty;
	}
	
	// 称号情報(後)の取得
	public string GetAfterTitleString()
	{
		var master = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterTitles.FirstOrDefault(x => x.Id == AfterTitleId);
		return master != null ? master.Title : string.Empty;
	}
	
	// 称号情報の取得
	public string GetTitleString()
	{
		// Concatenates with no separator; either half is empty when its title ID has no master
		// entry.
		return GetBeforeTitleString() + GetAfterTitleString();
	}
	
	// 称号情報変更の取得
	public string GetChangeTitleMonitoring()
	{
		// Joins the two IDs as text with no separator, so 12 and 5 give "125".
		return string.Format("{0}{1}", BeforeTitleId, AfterTitleId);
	}
	// 装備中のパートナー情報マスター取得
	public MasterPartnerModel GetPartnerMaster()
	{
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterPartners.First(x => x.Id == PartnerId);
	}
	// 装備中の衣装情報マスター取得
	public MasterCostumeModel GetCostumeMaster()
	{
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterPartnerCostumes.First(x => x.Id == CostumeId);
	}
	// 装備中の衣装情報マスターから衣装パス取得
	public string GetCostumePath()
	{
		// The path is lowercased first, so the replace below matches every "costume" substring
		// regardless of the master's casing.
		var path = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterPartnerCostumes.First(x => x.Id == CostumeId).ImgPath.ToLower();
		return path.Replace("costume", "partner");	// 衣装ではなくパートナーの絵を使用する
	}
}
