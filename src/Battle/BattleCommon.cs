/*
 * Holds the shared battle state that comes with each battle payload as raw ints and user ids. It
 * derives views from that state: enum casts, and checks that compare a stored user id with
 * selfUserId.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using MessagePack;


namespace Battle{
	public enum BattleType{
		Practice = 0,
		Battle = 1,
		Arena = 2,
	}
	public enum BattleVictoryReason{
		Damage = 0,
		Time = 1,
		Deck = 2,
		Surrender = 3,
		Lock = 4,
	}

	[Serializable]
	public class BattleCommon{
		[DataMember (Name = "battle_type")]
		public int battleType;	//BattleType api呼び出し時での省略描写
		[DataMember (Name = "self_user_id")]
		public long selfUserId;
		[DataMember (Name = "first_user_id")]
		public long firstUserId;
		[DataMember (Name = "after_user_id")]
		public long afterUserId;
		[DataMember (Name = "turn_user_id")]
		public long turnUserId;
		[DataMember (Name = "afterwards_state")]
		public int afterwardsState;
		[DataMember (Name = "turn_number")]
		public int turnNumber;
		[DataMember (Name = "victory_reason")]
		public int victoryReason;
		[DataMember (Name = "thinking_time")]
		public int thinkingTime;



		// #バトルタイプの列挙
		public global::BattleType BattleType {
			// Casts the raw int with no range check, so an unknown number gives an enum value that
			// has no named member.
			get { return (global::BattleType)this.battleType;}
		}
		// #ユーザーが先行か後攻か
		public bool IsFirst {
			// True when the viewing user moves first. For example, firstUserId 5 and selfUserId 5
			// give true, and BattleModel then picks firstUser as PlayerData.
			get { return this.firstUserId == selfUserId;}
		}
		// #自分のターンかどうか
		public bool IsSelfTurn {
			// Compares turnUserId with selfUserId. For example, turnUserId 7 and selfUserId 5 give
			// false.
			get { return this.turnUserId == selfUserId;} 
		}

		// #バトル決着理由の列挙
		public global::BattleVictoryReason VictoryReason{
			get{ return (global::BattleVictoryReason)this.victoryReason;}
		}
		// #対象のユーザーが自分かどうか
		public bool IsUserSelf(long userId) {
			return userId == selfUserId;
		}
	}
}
