/*
 * Holds one hierarchy entry with its title and rank strings; its number field keeps the lowercase
 * name hierarchy.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiBattleRankMatchRankRewardHierarchyModel
{
    [DataMember(Name = "hierarchy")]
    public int hierarchy;
    [DataMember(Name = "title")]
    public string Title;
    [DataMember(Name = "rank")]
    public string Rank;
}
