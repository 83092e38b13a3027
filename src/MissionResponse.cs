/*
 * Reply that carries the user's missions and currencies, so rewards can be reflected in balances.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class MissionResponse : ResponseBase
{
    [DataMember(Name = "missions")]
    public UserMissionModel[] Missions;

    [DataMember(Name = "currencies")]
    public UserCurrencyModel[] Currencies;
}
