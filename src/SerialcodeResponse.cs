/*
 * Reply that carries an array of serial-code entries under the key serialcode.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class SerialcodeResponse : ResponseBase
{
    [DataMember(Name = "serialcode")]
    public UserSerialcodeModel[] Serialcodes;
}
