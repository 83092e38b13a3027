/*
 * Reply that carries one lesson result object under the same key, lesson.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;


[Serializable]
public class LessonResultResponse : ResponseBase
{
    [DataMember(Name = "lesson")]
    public LessonResultModel Lesson;
}
