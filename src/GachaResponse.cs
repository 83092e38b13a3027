/*
 * Reply for the gacha list: the available gachas, along with the currencies and items that may be
 * spent on them.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;


[Serializable]
public class GachaResponse : ResponseBase
{
    [DataMember(Name = "gachas")]
    public UserGachaModel[] Gachas;

    [DataMember(Name = "currencies")]
    public UserCurrencyModel[] Currencies;

    [DataMember(Name = "items")]
    public UserItemModel[] Items;
}
