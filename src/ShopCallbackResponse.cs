/*
 * Reply to a shop callback: a single shops string plus the updated currencies.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;
[Serializable]
public class ShopCallbackResponse : ResponseBase
{
    [DataMember(Name = "shops")]
    public string Shops;

    [DataMember(Name = "currencies")]
    public UserCurrencyModel[] Currencies;
}
