/*
 * Shop item entry from the API; IsPossible is an int flag, not a bool.
 */
using System.Runtime.Serialization;

// ショップ商品モデル
[System.Serializable]
public class UserShopModel
{
	[DataMember(Name = "id")]
	public int Id;

	[DataMember(Name = "name")]
	public string Name;

	[DataMember(Name = "description")]
	public string Description;

	[DataMember(Name = "is_possible")]
	public int IsPossible;

	[DataMember(Name = "price")]
	public int Price;
}
