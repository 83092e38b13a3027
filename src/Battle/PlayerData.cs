/*
 * Holds one player's profile, hit points, permissions and card lists as received. It turns int
 * flags into bools, totals the usable energy and looks up the sleeve's master entry.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using MessagePack;

namespace Battle{
	[Serializable]
	public class PlayerData{
		[DataMember (Name = "cpu")]
		public int cpu;
		[DataMember (Name = "rank")]
		public int rank;
		[DataMember (Name = "user_name")]
		public string userName;
		[DataMember (Name = "user_title")]
		public string userTitle;
		[DataMember (Name = "name_path")]
		public string namePath;
		[DataMember (Name = "partner_path")]
		public string partnerPath;
		[DataMember (Name = "voice_path")]
		public string voicePath;
		[DataMember (Name = "sleeve_id")]
		public int sleeveId;

		[DataMember (Name = "max_hp")]
		public int maxHP;
		[DataMember (Name = "hp")]
		public int hp;
		[DataMember (Name = "can_place_trigger")]
		public int canPlaceTrigger;
		[DataMember (Name = "can_place_energy")]
		public int canPlaceEnergy;
		[DataMember (Name = "stock")]
		public List<CardStatus> stock;
		[DataMember (Name = "hands")]
		public List<CardStatus> hands;
		[DataMember (Name = "energies")]
		public List<CardStatus> energies;
		[DataMember (Name = "bonus_energy")]
		public int bonusEnergy;

		public bool IsCpu {
			// Any nonzero value marks a CPU player. BattleModel.IsCpu reads this on the enemy
			// side.
			get{ return this.cpu != 0;}
		}
		public bool CanPlaceTrigger {
			get{ return this.canPlaceTrigger != 0;}
		}
		public bool CanPlaceEnergy {
			get{ return this.canPlaceEnergy != 0;}
		}
		public int AvailableEnergyCount {
			// Example: three cards in energies plus a bonusEnergy of 1 give 4. energies must not
			// be null.
			get{ return this.energies.Count + this.bonusEnergy;}
		}

		public MasterCardSleeveModel GetMasterCardSleeve(){
			// マスター取得
			MasterCardSleeveModel sleeveMaster = Array.Find(SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCardSleeves, x => x.Id == this.sleeveId );

			return sleeveMaster;
		}
	}
}
