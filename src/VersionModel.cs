/*
 * Holds a named entry together with an integer version number.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class VersionModel
{
    [DataMember(Name = "name")]
    public string Name;
    [DataMember(Name = "version")]
    public int Version;
}
