/*
 * Reply to starting a partner quest: one battle-start object under the key story.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class PartnerQuestStartResponse : ResponseBase
{
    [DataMember(Name = "story")]
    public UserBattleStartModel PartnerQuests;
}
