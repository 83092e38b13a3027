/*
 * Reply that gives only a present box count, as an integer under the key presentboxes.
 */
using System;
using System.Runtime.Serialization;
using Utf8Json;

[Serializable]
public class PresentBoxNumberResponse : ResponseBase
{
    [DataMember(Name = "presentboxes")]
    public int PresentboxNumber;
}
