/*
 * Reply that carries one story battle result object under the key story.
 */
using System;
using System.Runtime.Serialization;
using Utf8Json;

[Serializable]
public class StoryBattleResultResponse : ResponseBase
{
    [DataMember(Name = "story")]
    public UserStoryBattleResultModel BattleResult;
}
