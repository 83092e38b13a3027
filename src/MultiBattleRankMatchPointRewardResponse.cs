/*
 * Reply that carries an array of rank-match point rewards under the key multibattle.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]

public class MultiBattleRankMatchPointRewardResponse : ResponseBase
{
    [DataMember(Name = "multibattle")]
    public MultiBattleRankMatchPointRewardModel[] PointReward;
}
