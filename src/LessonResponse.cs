/*
 * Reply that carries an array of lessons under the key lesson.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class LessonResponse : ResponseBase
{
    [DataMember(Name = "lesson")]
    public LessonModel[] Lesson;
}
