/*
 * Reply that carries only the common user data under the key commons.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class CommonResponse : ResponseBase
{
    [DataMember(Name = "commons")]
    public UserCommonModel Commons;
}
