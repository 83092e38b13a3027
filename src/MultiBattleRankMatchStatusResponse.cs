/*
 * Reply that carries the rank-match status object under the key multibattle.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]

public class MultiBattleRankMatchStatusResponse : ResponseBase
{
    [DataMember(Name = "multibattle")]
    public MultiBattleRankMatchStatusModel Status;
}
