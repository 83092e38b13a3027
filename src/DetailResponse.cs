/*
 * Reply for the user's profile detail: a detail object, common data, a title list and three
 * integer totals.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class DetailResponse : ResponseBase
{
    [DataMember(Name = "details")]
    public UserDetailModel Details;

    [DataMember(Name = "commons")]
    public UserCommonModel Commons;

    [DataMember(Name = "titles")]
    public UserTitleModel[] Titles;

    /// <summary>
    /// The keys story, cards and partners are read as single integers here, while other replies,
    /// such as QuestResponse, CardResponse and PartnerResponse, use the same keys for arrays.
    /// </summary>
    [DataMember(Name = "story")]
    public int QuestNumber;

    [DataMember(Name = "cards")]
    public int CardNumber;

    [DataMember(Name = "partners")]
    public int PartnerNumber;
}
