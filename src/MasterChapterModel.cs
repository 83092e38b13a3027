/*
 * Holds one chapter entry from master data, with its name, its image and sound paths, and a
 * sort_number value.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterChapterModel
{
    [DataMember(Name = "id")]
    public int Id;
    [DataMember(Name = "name")]
    public string Name;
    [DataMember(Name = "img_path")]
    public string ImgPath;
    [DataMember(Name = "sound_path")]
    public string SoundPath;
    [DataMember(Name = "sort_number")]
    public int SortNumber;
}
