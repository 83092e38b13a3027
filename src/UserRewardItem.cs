/*
 * Holds one reward item for a user; the num key fills ItemNum and the text key fills ItemName.
 */
using MessagePack;
using System;
using System.Runtime.Serialization;

[Serializable]
public class UserRewardItem
{
    [DataMember(Name = "user_id")]
    public int UserId;
    [DataMember(Name = "item_type")]
    public int ItemType;
    [DataMember(Name = "item_id")]
    public int ItemId;
    [DataMember(Name = "num")]
    public int ItemNum;
    [DataMember(Name = "text")]
    public string ItemName;
}
