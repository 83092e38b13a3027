/*
 * Holds one partner record from master data, with a name and an image path plus a release type and
 * release value, both read as plain ints.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterPartnerModel
{
    [DataMember(Name = "id")]
    public int Id;
    [DataMember(Name = "name")]
    public string Name;
    [DataMember(Name = "img_path")]
    public string ImgPath;
    [DataMember(Name = "release_type")]
    public int ReleaseType;
    [DataMember(Name = "release_value")]
    public int ReleaseValue;
}
