/*
 * Reply that carries one rank-match rank reward object under the key multibattle.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class MultiBattleRankMatchRankRewardResponse : ResponseBase
{
    [DataMember(Name = "multibattle")]
    public MultiBattleRankMatchRankRewardModel RankReward;
}
