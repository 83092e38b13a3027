/*
 * Holds the home screen counts and id lists: unopened presents, friend calls, new solo and partner
 * stories, new and reward mission ids, and the banners.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class UserHomeModel
{
    [DataMember(Name = "unopen_presents")]
    public int UnopenPresents;
    [DataMember(Name = "friend_call")]
    public int FriendCall;
    [DataMember(Name = "solo_new_stories")]
    public int[] SoloNewStories;
    [DataMember(Name = "partner_new_stories")]
    public int[] PartnerNewStories;
    [DataMember(Name = "new_mission")]
    public int[] NewMission;
    [DataMember(Name = "reward_mission")]
    public int[] RewardMission;
    [DataMember(Name = "banner")]
    public UserBannerModel[] Banner;
}
