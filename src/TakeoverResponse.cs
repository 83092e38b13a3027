/*
 * Reply to an account takeover that carries one object under the key auth.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class TakeoverResponse : ResponseBase
{
    [DataMember(Name = "auth")]
    public UserTakeoverModel auth;
}
