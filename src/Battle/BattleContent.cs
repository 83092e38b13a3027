/*
 * Pairs two battle model states from one response, stored under the keys current and snapshot.
 */
using System;
using System.Runtime.Serialization;
using MessagePack;



namespace Battle{
	[Serializable]
	public class BattleContent{
		[DataMember (Name = "current")] 
		public BattleModel current;
		[DataMember (Name = "snapshot")] 
		public BattleModel snapshot;
	}	
}
