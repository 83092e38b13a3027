/*
 * Reply that carries present box entries under the key presentboxes, plus the currencies and
 * items, so received gifts can update balances.
 */
using System;
using System.Runtime.Serialization;
using Utf8Json;

[Serializable]
public class PresentBoxResponse : ResponseBase
{
    [DataMember(Name = "presentboxes")]
    public UserPresentBoxModel[] Presentboxes;

    [DataMember(Name = "currencies")]
    public UserCurrencyModel[] Currencies;

    [DataMember(Name = "items")]
    public UserItemModel[] Items;
}
