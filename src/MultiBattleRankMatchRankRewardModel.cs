/*
 * Bundles three rank match reward lists: rewards by hierarchy band, rewards by ranking range, and
 * the hierarchies with their titles.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiBattleRankMatchRankRewardModel
{
    [DataMember(Name = "title_reward")]
    public MultiBattleRankMatchRankRewardTitleModel[] TitleReward;
    [DataMember(Name = "ranking_reward")]
    public MultiBattleRankMatchRankRewardRankingModel[] RankingReward;
    [DataMember(Name = "hierarchy_list")]
    public MultiBattleRankMatchRankRewardHierarchyModel[] HierarchyList;
}
