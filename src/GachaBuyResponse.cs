/*
 * Reply to a gacha purchase: the draw results plus the updated currencies, with the same keys as
 * GachaExecResponse.
 */
using System;
using System.Runtime.Serialization;
using Utf8Json;

[Serializable]
public class GachaBuyResponse : ResponseBase
{
    [DataMember(Name = "gachas")]
    public UserGachaResultModel[] Gachas;

    [DataMember(Name = "currencies")]
    public UserCurrencyModel[] Currencies;
}
