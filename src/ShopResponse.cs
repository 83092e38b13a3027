/*
 * Reply that carries the shop list as an array under the key shops.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class ShopResponse : ResponseBase
{
    [DataMember(Name = "shops")]
    public UserShopModel[] Shops;
}
