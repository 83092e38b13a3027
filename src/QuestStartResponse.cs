/*
 * Reply to starting a story quest: one battle-start object under the key story.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class QuestStartResponse : ResponseBase
{
    [DataMember(Name = "story")]
    public UserBattleStartModel Quests;
}
