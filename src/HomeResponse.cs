/*
 * Reply that carries the home screen data as one object under the key home.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class HomeResponse : ResponseBase
{
    [DataMember(Name = "home")]
    public UserHomeModel home;
}
