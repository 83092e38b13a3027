/*
 * One step of a running gacha, holding draw counts and the item or currency it costs. It reads the
 * held amount from user items or currencies depending on ItemType, and caps the draws per
 * execution.
 */
using System.Runtime.Serialization;
using System.Linq;
using UnityEngine;

// 開催中のガチャ情報のステップ毎に有効な書類モデル
[System.Serializable]
public class UserGachaDetailModel
{
	[DataMember(Name = "enable")]
	public int Enable;
	[DataMember(Name = "gacha_id")]
	public int GachaId;
	[DataMember(Name = "id")]
	public int Id;
	[DataMember(Name = "is_rare")]
	public int IsRare;
	[DataMember(Name = "item_id")]
	public int ItemId;
	[DataMember(Name = "item_type")]
	public int ItemType;			// 書類
	[DataMember(Name = "draw_number")]
	public int DrawNumber;		// 引いた回数
	[DataMember(Name = "exec_draw_number")]
	public int ExecDrawNumber;	// 1度に実行できるガチャ回数
	[DataMember(Name = "max_draw_number")]
	public int MaxDrawNumber;	// 最大引ける回数
	[DataMember(Name = "num")]
	public int Num;				// 書類

	// 所持している書類枚数の取得 itemType = 1はアイテムなのでDB参照。それ以外はカレンシー
	public int GetUserItemNum()
	{
		int result;
		// ItemType 1 searches items by ItemId. Any other type is matched against a currency's
		// Type, and a missing record counts as 0.
		if (ItemType == 1)
		{
			var model = SingletonMonoBehaviour<UserDataRepository>.Instance.items.FirstOrDefault(x => x.ItemId == ItemId);
			result = model == null ? 0 : model.Num;
		}
		else
		{
			var model = SingletonMonoBehaviour<UserDataRepository>.Instance.currencies.FirstOrDefault(x => x.Type == ItemType);
			result = model == null ? 0 : model.Num;
		}

		return result;
	}
	
	// 保有数(無料/有料) によって保有数が変わるアイテムを使用するかの判定
	public bool UseCurrencyItem()
	{
		return ItemType == 10 || ItemType == 11 || ItemType == 21;
	}

	// 1度に実行できる回数の取得
	public int GetMaxExecDrawNumber()
	{
		// For the three currency item types the cap is MaxDrawNumber alone; otherwise it is the
		// smaller of the two, so Max 10 and Exec 1 give 1.
		return UseCurrencyItem() ? MaxDrawNumber : Mathf.Min(MaxDrawNumber, ExecDrawNumber);
	}

}
