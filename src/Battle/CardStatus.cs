/*
 * Holds one card's battle status as raw ints and exposes them as bools. It looks up and caches the
 * card's master data on first request.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using MessagePack;


namespace Battle{
	[Serializable]
	public class CardStatus{
		[DataMember (Name = "select_id")]
		public long selectId;
		[DataMember (Name = "user_id")]
		public long userId;
		[DataMember (Name = "card_id")]
		public int cardId;
		[DataMember (Name = "attack_number")]
		public int attackNumber;
		[DataMember (Name = "power")]
		public int power;
		[DataMember (Name = "cost")]
		public int cost;
		[DataMember (Name = "action_flg")]
		public int actionFlg;
		[DataMember (Name = "summon_sick")]
		public int summonSick;
		[DataMember (Name = "is_user_trigger_locked")]
		public int isUserTriggerLocked;
		[DataMember (Name = "is_perm_trigger")]
		public int? isPermTrigger;
		[DataMember (Name = "is_token")]
		public int isToken;
		[DataMember (Name = "can_force_direct")]
		public int canForceDirect;

		public bool CanAttack{
			// Only a positive attackNumber allows an attack. Zero or a negative value gives false.
			get { return attackNumber > 0;}
		}
		public bool CanPlace{
			// CanPlace reads actionFlg, where any nonzero value means true.
			get { return actionFlg != 0;}
		}
		public bool SummonSick{
			get { return summonSick != 0;}
		}
		public bool IsUserTriggerLocked{
			get { return isUserTriggerLocked != 0;}
		}
		public bool IsPermTrigger{
			// A missing value counts as false, and so does zero. Any other number is true.
			get { return isPermTrigger != null && ((int)isPermTrigger) != 0;}
		}
		public bool IsToken{
			get { return isToken != 0;}
		}
		public bool CanForceDirect{
			get { return canForceDirect != 0;}
		}


		// #カードデータ
		MasterCardModel masterCardCache;
		public MasterCardModel GetMasterCard() {
			if ( this.cardId == 0 ){
				// Card id zero returns null without searching the master data.
				return null;
			}

			if ( masterCardCache == null ){
				masterCardCache = Array.Find(SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards, x => x.CardId == cardId );
				// A failed search leaves the cache null, so each later call searches the master
				// card array again and logs again.
				if ( masterCardCache == null ){
					UnityEngine.Debug.LogFormat("MasterCard {0} is Not Found.", cardId );
				}
			}

			return masterCardCache;
		}

	}
}
