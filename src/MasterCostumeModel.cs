/*
 * Holds one partner costume record from master data, keyed by id and partner_id, with a name, an
 * image path and a path read from the live2d_path key.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterCostumeModel
{
    [DataMember(Name = "id")]
    public int Id;
    [DataMember(Name = "partner_id")]
    public int PartnerId;
    [DataMember(Name = "name")]
    public string Name;
    [DataMember(Name = "img_path")]
    public string ImgPath;
    [DataMember(Name = "live2d_path")]
    public string Live2dPath;
}
