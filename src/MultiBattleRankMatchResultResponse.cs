/*
 * Reply that carries one rank-match result object under the key multibattle.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class MultiBattleRankMatchResultResponse : ResponseBase
{
    [DataMember(Name = "multibattle")]
    public MultiBattleRankMatchResultModel RankMatchResult;
}
