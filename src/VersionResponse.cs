/*
 * Reply that carries an array of version entries under the key versions.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class VersionResponse : ResponseBase
{
    [DataMember(Name = "versions")]
    public VersionModel[] Versions;
}
