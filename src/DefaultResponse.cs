/*
 * Reply that has no payload beyond the shared errors, notifications and message fields.
 */
using System;
using UnityEngine;
using Utf8Json;

[Serializable]
public class DefaultResponse : ResponseBase { }
