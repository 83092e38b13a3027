/*
 * Reply that carries one gacha content object, not an array, under the key gachas.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class GachaDetailResponse : ResponseBase
{
    [DataMember(Name = "gachas")]
    public UserGachaContentModel Gachas;
}
