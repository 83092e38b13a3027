/*
 * Reply that carries partner quests under the key story, along with the user's partner list.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class PartnerQuestResponse : ResponseBase
{
    [DataMember(Name = "story")]
    public UserPartnerQuestModel[] PartnerQuests;

    [DataMember(Name = "partners")]
    public UserPartnerModel[] Partners;
}
