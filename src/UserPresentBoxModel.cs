/*
 * Present box entry from the API describing an item type, ID, name, count and image, with receipt
 * and update values held as unsigned integers and a state. It holds data only.
 */
using System.Runtime.Serialization;

// ユーザーが持つプレゼント情報モデル
[System.Serializable]
public class UserPresentBoxModel
{
	[DataMember(Name = "id")]
	public int Id;
	[DataMember(Name = "text")]
	public string Text;
	[DataMember(Name = "item_type")]
	public int ItemType;
	[DataMember(Name = "item_id")]
	public int ItemId;
	[DataMember(Name = "item_name")]
	public string ItemName;
	[DataMember(Name = "num")]
	public int Num;
	[DataMember(Name = "item_img_path")]
	public string ItemImgPath;
	[DataMember(Name = "receipt_dt")]
	public uint ReceiptDt;
	[DataMember(Name = "state")]
	public int State;
	[DataMember(Name = "updated_at")]
	public uint UpdatedAt;
}
