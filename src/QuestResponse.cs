/*
 * Reply that carries the story quest list under the key story.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class QuestResponse : ResponseBase
{
    [DataMember(Name = "story")]
    public UserQuestModel[] Quests;
}
