/*
 * Extends the shared response base with the battle content, read from the battle key.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;


namespace Battle {
	[Serializable]
	public class BattleResponse : ResponseBase {
		[DataMember (Name = "battle")]
		public BattleContent battle;
	}	
}
