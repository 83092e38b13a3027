/*
 * Reply that carries the user's decks together with the cards and card sleeves those decks draw
 * on.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class DeckResponse : ResponseBase
{
    [DataMember(Name = "decks")]
    public UserDeckModel[] Decks;

    [DataMember(Name = "cards")]
    public UserCardModel[] Cards;

    [DataMember(Name = "cardsleeves")]
    public UserCardSleeveModel[] Sleeves;
}
