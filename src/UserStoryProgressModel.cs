/*
 * Holds a story battle id, read here as a string rather than an int.
 */
using MessagePack;
using System;
using System.Runtime.Serialization;

[Serializable]
public class UserStoryProgressModel
{
    [DataMember(Name = "battle_id")]
    public string BattleId;
}
