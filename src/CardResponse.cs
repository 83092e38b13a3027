/*
 * Reply that carries the user's card list under the JSON key cards.
 */
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[SerializeField]
public class CardResponse : ResponseBase
{
    [DataMember(Name = "cards")]
    public UserCardModel[] Cards;

}
