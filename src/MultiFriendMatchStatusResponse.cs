/*
 * Reply for friend-match status, with the same shape as MultiRoomMatchStatusResponse.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]

public class MultiFriendMatchStatusResponse : ResponseBase
{
    [DataMember(Name = "multibattle")]
    public MultiStatusModel Status;
}
