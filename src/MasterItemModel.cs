/*
 * Holds one item record from master data: its id, name, image path and description text.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterItemModel
{
    [DataMember(Name = "id")]
    public int Id;
    [DataMember(Name = "name")]
    public string Name;
    [DataMember(Name = "img_path")]
    public string ImgPath;
    [DataMember(Name = "description")]
    public string Description;
}
