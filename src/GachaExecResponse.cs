/*
 * Reply to a gacha run: the draw results plus the updated currencies, under the keys gachas and
 * currencies.
 */
using System;
using System.Runtime.Serialization;
using Utf8Json;

[Serializable]
public class GachaExecResponse : ResponseBase
{
    [DataMember(Name = "gachas")]
    public UserGachaResultModel[] Gachas;

    [DataMember(Name = "currencies")]
    public UserCurrencyModel[] Currencies;
}
