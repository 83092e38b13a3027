/*
 * Holds one banner with its image, link, content id and priority, plus start and end times kept as
 * strings. LinkType maps the Link text to a number.
 */
using MessagePack;
using System;
using System.Runtime.Serialization;

[Serializable]
public class UserBannerModel
{
    [DataMember(Name = "id")]
    public int Id;
    [DataMember(Name = "image_path")]
    public string ImgPath;
    [DataMember(Name = "link")]
    public string Link;
    [DataMember(Name = "content_id")]
    public int ContentId;
    [DataMember(Name = "priority")]
    public int Priority;
    [DataMember(Name = "start_datetime")]
    public string StartDateTime;
    [DataMember(Name = "end_datetime")]
    public string EndDateTime;

    public int LinkType()
    {
        int type = 0;
        // Exact, case-sensitive matches map gacha to 1, shop to 2 and multi to 3; any other value,
        // including null or Shop, leaves 0.
        switch (Link)
        {
            case "gacha":
                type = 1;
                break;
            case "shop":
                type = 2;
                break;
            case "multi":
                type = 3;
                break;
        }
        return type;
    }
}
