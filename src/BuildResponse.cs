/*
 * Reply that carries one integer, read from the JSON key build.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class BuildResponse : ResponseBase
{
    [DataMember(Name = "build")]
    public int Build;
}
