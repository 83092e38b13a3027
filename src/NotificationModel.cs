/*
 * Holds a server notification's message and code, read from the "message" and "code" keys.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class NotificationModel
{
    [DataMember(Name = "message")]
    public string Message;

    [DataMember(Name = "code")]
    public int Code;
}
