/*
 * Holds a user's UUID and session ID, read from the "uuid" and "session_id" keys.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class UserAuthModel
{
    [DataMember(Name = "uuid")]
    public string Uuid;

    [DataMember(Name = "session_id")]
    public string SessionId;
}
