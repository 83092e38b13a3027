/*
 * Reply that carries the user's partners and their costumes, under the keys partners and
 * partnercostumes.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class PartnerResponse : ResponseBase
{
    [DataMember(Name = "partners")]
    public UserPartnerModel[] Partners;

    [DataMember(Name = "partnercostumes")]
    public UserCostumeModel[] Costumes;
}
