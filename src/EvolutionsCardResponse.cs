/*
 * Reply that carries an array of card evolution entries under the key evolutions.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class EvolutionsCardResponse : ResponseBase
{
    [DataMember(Name = "evolutions")]
    public EvolutionsCardModel[] EvolutionsCard;
}
