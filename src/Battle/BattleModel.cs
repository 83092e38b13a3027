/*
 * Holds one full battle state: common info, field cards keyed by field id, log lists and both
 * players. It resolves which player is the viewer through BattleCommon.IsFirst, and it builds a
 * cached table of all cards keyed by selectId.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Battle{
	[Serializable]
	public class BattleModel{
		[DataMember (Name = "battle_id")]
		public string battleId;
		[DataMember (Name = "common")]
		public BattleCommon common;
		[DataMember (Name = "fields")]
		public Dictionary<string, CardStatus> fields;
		[DataMember (Name = "logs")]
		public List<BattleLogs> logs;
		[DataMember (Name = "log_history")]
		public List<BattleLogs> logHistory;
		[DataMember (Name = "first_user")]
		public PlayerData firstUser;
		[DataMember (Name = "after_user")]
		public PlayerData afterUser;


		// #user_idを元に相手のデータを取得する
		public PlayerData PlayerData{
			// Example: when selfUserId equals firstUserId, this returns firstUser and EnemyData
			// returns afterUser. Otherwise the roles swap.
			get{ return common.IsFirst ? firstUser : afterUser ;}
		}
		public PlayerData EnemyData{
			get{ return common.IsFirst ? afterUser : firstUser;}
		}
		public bool IsCpu{
			get{ return this.EnemyData.IsCpu;}
		}

		// #カードテーブルの生成
		Dictionary<long, CardStatus> cardTableCache;
		public Dictionary<long, CardStatus> CardTable{
			get{
				// The table is built once on first access and then reused, so later changes to
				// fields or to the player lists do not show up in it.
				if( cardTableCache == null ){
					// カードデータがリストに格納されているので一つのリストにまとめて辞書化する
					var cards = new List<CardStatus>();
					cards.AddRange(this.fields.Values);
					cards.AddRange(this.firstUser.stock);
					cards.AddRange(this.firstUser.hands);
					cards.AddRange(this.firstUser.energies);
					cards.AddRange(this.afterUser.stock);
					cards.AddRange(this.afterUser.hands);
					cards.AddRange(this.afterUser.energies);

					// selectId をキーに Dictionaryを生成
					cardTableCache = cards.Where(x => x != null).ToDictionary(x => x.selectId);
				}
				return cardTableCache;
			}
		}

		//CardTableから対象のselectIdがあれば返す
		public CardStatus GetCardStatus(long selectId){
			// Returns null when the selectId is not in the table.
			return CardTable.GetValueOrDefault(selectId);
		}
		//fieldからCardStatusを返す
		public CardStatus GetFieldCardStatus(string fieldId){
			return fields.GetValueOrDefault(fieldId);
		}
		public CardStatus GetFieldCardStatus(int fieldId){
			return GetFieldCardStatus(fieldId.ToString());
		}

	}
}
