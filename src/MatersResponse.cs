/*
 * Reply that carries a single master data object under the key masters.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utf8Json;

[Serializable]
public class MatersResponse : ResponseBase
{
    [DataMember(Name = "masters")]
    public MasterModel Masters;
}
