/*
 * Reply that carries the user's friend list under the key friends.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class FriendResponse : ResponseBase
{
    [DataMember(Name = "friends")]
    public UserFriendModel[] Friends;
}
