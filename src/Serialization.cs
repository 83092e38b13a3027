/*
 * Wraps a List<T> in a serialized field so Unity serialization can store a list on its own; ToList
 * returns that same list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Serialization<T>
{
    [SerializeField]
    List<T> target;
    public List<T> ToList() {
        return target;
    }

    public Serialization(List<T> target)
    {
        this.target = target;
    }
}
