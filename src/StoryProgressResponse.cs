/*
 * Reply that carries the story progress object under the key story.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class StoryProgressResponse : ResponseBase
{
    [DataMember(Name = "story")]
    public UserStoryProgressModel Story;
}
