/*
 * Reply to a shop purchase; shops holds a single string here, not a list.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class ShopBuyResponse : ResponseBase
{
    [DataMember(Name = "shops")]
    public string Shops;
}
