/*
 * Describes battle log entries. Each entry carries an action code, an id and a BattleAction
 * payload read from the text key. The payload stores its flags as ints and exposes them as bools.
 * It turns zone names into CardLocate values, and it looks up and caches the card's master data on
 * first request.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using UnityEngine;
using MessagePack;

namespace Battle{
	[Serializable]
	public class BattleLogs{
		[DataMember (Name = "action")]
		public int action;
		[DataMember (Name = "id")]
		public int id;
		[DataMember (Name = "text")]
		public BattleAction text;
	}


	[Serializable]
	public class BattleAction{
		[DataMember (Name = "action_flg")]
		public int actionFlg;
		[DataMember (Name = "card_id")]
		public int cardId;
		[DataMember (Name = "select_id")]
		public long selectId;
		[DataMember (Name = "user_id")]
		public long userId;
		[DataMember (Name = "power")]
		public int power;
		[DataMember (Name = "cost")]
		public int cost;
		[DataMember (Name = "damage")]
		public int damage;
		[DataMember (Name = "place")]
		public int place;
		[DataMember (Name = "direct_flg")]
		public int directFlg;
		[DataMember (Name = "is_token")]
		public int isToken;
		[DataMember (Name = "cut_in_flg")]
		public int cutInFlg;
		[DataMember (Name = "heal_point")]
		public int healPoint;
		[DataMember (Name = "character")]
		public string cueSheet;
		[DataMember (Name = "voice")]
		public string cueName;
		[DataMember (Name = "effect_id")]
		public int effectId;
		[DataMember (Name = "production_id")]
		public int productionId;
		[DataMember (Name = "particle_id")]
		public int particleId;
		[DataMember (Name = "wait_seconds")]
		public float waitSeconds;
		[DataMember (Name = "selects")]
		public List<int> selects;
		[DataMember (Name = "from")]
		public string from;
		[DataMember (Name = "to")]
		public string to;
		[DataMember (Name = "card_owner_user_id")]
		public long cardOwnerUserId;
		[DataMember (Name = "before")]
		public int before;
		[DataMember (Name = "after")]
		public int after;
		[DataMember (Name = "parameter")]
		public string parameter;
		[DataMember (Name = "skill_id")]
		public int skillId;
		[DataMember (Name = "attacker_place")]
		public int attackerPlace;
		[DataMember (Name = "defender_place")]
		public int defenderPlace;
		[DataMember (Name = "msg")]
		public string message;
		[DataMember (Name = "tutorial_dialog")]
		public string tutorialDialog;
		[DataMember (Name = "target_type")]
		public string targetType;
		[DataMember (Name = "target_user_id")]
		public long targetUserId;
		[DataMember (Name = "url")]
		public string url;


		public bool ActionFlg {
			// Any nonzero value counts as set, including negative values. The other flag
			// properties below follow the same rule.
			get { return actionFlg != 0;}
		}
		public bool DirectFlg {
			get { return directFlg != 0;}
		}
		public bool IsToken {
			get { return isToken != 0;}
		}
		public bool CutInFlg {
			get { return cutInFlg != 0;}
		}
		public CardLocate From {
			get { return GetCardLocate(from); }
		}
		public CardLocate To {
			get { return GetCardLocate(to); }
		}

		// #カードデータ
		MasterCardModel _masterCardCache;
		public MasterCardModel GetMasterCard() {
			// Card id zero returns null before the master data is touched, so no search or log
			// happens for it.
			if ( this.cardId == 0 ){
				return null;
			}
			if ( _masterCardCache == null ){
				// Array.Find scans the master card array in order and returns the first entry
				// whose CardId matches, or null.
				_masterCardCache = System.Array.Find(SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards, x => x.CardId == cardId );
				// A failed search leaves the cache null, so every later call searches the master
				// card array again and logs again.
				if ( _masterCardCache == null ){
					Debug.LogFormat("CardMaster {0} is Not Found.", cardId );
				}
			}

			return _masterCardCache;
		}


		// #カードの位置を示す値を返す
		CardLocate GetCardLocate(string placeType){
			// Matching is exact and case sensitive. Null or any unlisted zone name falls through
			// to None.
			switch( placeType ){
			case "deck":  return CardLocate.Deck;	// "deck" or "message" or "cemetery" or "energy_deck" -> fieldData
			case "hands": return CardLocate.Hand;
			case "units": return CardLocate.Attack;
			case "trigger": return CardLocate.Trigger;
			case "energy": return CardLocate.Energy;
			default: return CardLocate.None;	//"fileder"
			}
		}
	}
}
