/*
 * Running gacha as sent by the API: banner and combo image paths, display name, pickup card IDs,
 * per-step detail entries and a kind. It holds data only, with no lookups.
 */
using System.Runtime.Serialization;

// 開催中のガチャ情報モデル
[System.Serializable]
public class UserGachaModel
{
	[DataMember(Name = "banner_img_path")]
	public string BannerImgPath;
	[DataMember(Name = "combo_path")]
	public string ComboPath;
	[DataMember(Name = "details")]
	public UserGachaDetailModel[] Details;
	[DataMember(Name = "name")]
	public string Name;
	[DataMember(Name = "pickup_cards")]
	public int[] PickupCards;
	[DataMember(Name = "rotating_banner_img_path")]
	public string[] RotatingBannerImgPath;
	[DataMember(Name = "type")]
	public int Type;	// ガチャの種類（GachaKinds）

	// アプリ課金ガチャ用
	[DataMember(Name = "product_id")]
	public int ProductId;
	[DataMember(Name = "main_rotating_banner_img_path")]
	public string MainRotatingBannerImgPath;
}
