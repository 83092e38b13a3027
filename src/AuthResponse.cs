/*
 * Reply to an authentication request: the shared error, notification and message fields, plus auth
 * data, common user data, partner costumes and currencies.
 */
using System;
using System.Runtime.Serialization;
using Utf8Json;

[Serializable]
public class AuthResponse : ResponseBase
{
    [DataMember(Name = "auth")]
    public UserAuthModel Auth;

    [DataMember(Name = "commons")]
    public UserCommonModel Commons;

    [DataMember(Name = "partnercostumes")]
    public UserCostumeModel[] PartnerCostumes;

    [DataMember(Name = "currencies")]
    public UserCurrencyModel[] Currencies;
}
