/*
 * Reply that carries the multi-battle home data under the key multibattle.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class MultiBattleHomeResponse : ResponseBase
{
    [DataMember(Name = "multibattle")]
    public MultiBattleHomeModel MultiBattleHome;
}
