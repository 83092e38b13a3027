/*
 * Reply for room-match status: one MultiStatusModel under the key multibattle.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]

public class MultiRoomMatchStatusResponse : ResponseBase
{
    [DataMember(Name = "multibattle")]
    public MultiStatusModel Status;
}
