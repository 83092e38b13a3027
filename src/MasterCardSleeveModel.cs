/*
 * Holds one card sleeve entry from master data: its id, display name and image path.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterCardSleeveModel
{
    [DataMember(Name = "id")]
    public int Id;
    [DataMember(Name = "name")]
    public string Name;
    [DataMember(Name = "img_path")]
    public string ImgPath;
}
