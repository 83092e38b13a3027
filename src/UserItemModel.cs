/*
 * Pairs an item ID with its owned count, under serialized names item_id and num.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class UserItemModel
{
    //アイテムID
    [DataMember(Name = "item_id")] public int ItemId;
    //所持数
    [DataMember(Name = "num")] public int Num;
}
