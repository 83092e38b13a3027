/*
 * Gathers every master data table into one object, with one array per table, each bound to a
 * snake_case key such as master_cards. Other models reach it through the master field of
 * MasterDataRepository. MasterCardModel searches MasterSkills and MasterUserLevelModel searches
 * MasterUserLevels, so those two arrays must be filled before their helpers run.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterModel
{
    [DataMember(Name = "master_cards")]
    public MasterCardModel[] MasterCards;
    [DataMember(Name = "master_card_beses")]
    public MasterCardBesesModel[] MasterCardBeses;
    [DataMember(Name = "master_chapters")]
    public MasterChapterModel[] MasterChapters;
    [DataMember(Name = "master_quests")]
    public MasterQuestModel[] MasterQuests;
    [DataMember(Name = "master_partner_quests")]
    public MasterPartnerQuestModel[] MasterPartnerQuests;
    [DataMember(Name = "master_user_levels")]
    public MasterUserLevelModel[] MasterUserLevels;
    [DataMember(Name = "master_card_sleeves")]
    public MasterCardSleeveModel[] MasterCardSleeves;
    [DataMember(Name = "master_partners")]
    public MasterPartnerModel[] MasterPartners;
    /// <summary>
    /// The partner costume table is read from master_partner_costumes into MasterCostumeModel
    /// entries, whose type name has no Partner in it.
    /// </summary>
    [DataMember(Name = "master_partner_costumes")]
    public MasterCostumeModel[] MasterPartnerCostumes;
    [DataMember(Name = "master_titles")]
    public MasterTitleModel[] MasterTitles;
    [DataMember(Name = "master_items")]
    public MasterItemModel[] MasterItems;
    [DataMember(Name = "master_skills")]
    public MasterSkillModel[] MasterSkills;
    [DataMember(Name = "master_rankmatch_ranks")]
    public MasterRankMatchRankModel[] MasterRankMatchRanks;
    [DataMember(Name = "master_rankmatch_hierarchy_reward")]
    public MasterRankMatchHierarchyRewardModel[] MasterRankMatchHierarchyRewards;
    [DataMember(Name = "master_rankmatch_point_reward")]
    public MasterRankMatchPointRewardModel[] MasterRankMatchPointRewards;
    [DataMember(Name = "master_rankmatch_ranking_reward")]
    public MasterRankMatchRankingRewardModel[] MasterRankMatchRankingRewards;
    [DataMember(Name = "master_tutorial_text")]
    public MasterTutorialTextModel[] MasterTutorialTexts;
}
