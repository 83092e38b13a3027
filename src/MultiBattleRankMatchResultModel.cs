/*
 * Extends the shared battle result with rank match data. It holds the status before and after the
 * match, the point rewards and the next one, campaign reward lists with their remaining counts,
 * god rank values and a banner. IsCampaign reports whether either campaign list is non-empty.
 * IsGodRank checks the title of one of the two status snapshots.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class MultiBattleRankMatchResultModel : UserBattleResultModel
{
    [DataMember(Name = "before")]
    public MultiBattleRankMatchStatusModel BeforeMultiData;
    [DataMember(Name = "after")]
    public MultiBattleRankMatchStatusModel AfterMultiData;
    [DataMember(Name = "point_reward")]
    public UserRewardItem[] PointRewardItems;
    [DataMember(Name = "next_point_reward")]
    public UserRewardItem NextPointRewardItem;
    [DataMember(Name = "multi_start_reward")]
    public UserRewardItem[] MultiStartRewardItems;
    [DataMember(Name = "multi_start_reward_rest")]
    public int MultiStartRewardRest;
    [DataMember(Name = "multi_play_reward")]
    public UserRewardItem[] MultiPlayRewardItems;
    [DataMember(Name = "multi_play_reward_rest")]
    public int MultiPlayRewardRest;
    [DataMember(Name = "before_god_rank")]
    public int BeforeGodRank;
    [DataMember(Name = "after_god_rank")]
    public int AfterGodRank;
    [DataMember(Name = "banner")]
    public string Banner;
    [DataMember(Name = "prev_rank_point")]
    public int PrevRankPoint;

    public bool IsCampaign()
    {
        // A null list and an empty one count the same; a single item in either the start or the
        // play list is enough to return true.
        if (MultiStartRewardItems != null && 0 < MultiStartRewardItems.Length) return true;
        if (MultiPlayRewardItems != null && 0 < MultiPlayRewardItems.Length) return true;

        return false;
    }

    public bool IsGodRank(bool after)
    {
        // Compares the chosen Title with GOD through string Equals, which is ordinal and
        // case-sensitive, so god or God gives false.
        string title = after ? AfterMultiData.Title : BeforeMultiData.Title;
        return title.Equals("GOD");
    }
}
