/*
 * Reply that carries currency balances and item holdings, under the keys currencies and items.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class CurrencyResponse : ResponseBase
{
    [DataMember(Name = "currencies")]
    public UserCurrencyModel[] Currencies;

    [DataMember(Name = "items")]
    public UserItemModel[] Items;
}
