// Stand-in for the SerializableDictionary asset, which is not available here: a Dictionary whose
// entries Unity-style serialization stores in parallel key and value arrays.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField] TKey[] m_keys;
    [SerializeField] TValue[] m_values;

    public void OnBeforeSerialize()
    {
        m_keys = new TKey[Count];
        m_values = new TValue[Count];
        int i = 0;
        foreach (var pair in this)
        {
            m_keys[i] = pair.Key;
            m_values[i] = pair.Value;
            i++;
        }
    }

    public void OnAfterDeserialize()
    {
        if (m_keys == null || m_values == null) return;
        Clear();
        int n = Math.Min(m_keys.Length, m_values.Length);
        for (int i = 0; i < n; i++)
            this[m_keys[i]] = m_values[i];
    }
}

[Serializable]
public class IntSpriteDictionary : SerializableDictionary<int, Sprite> { }

[Serializable]
public class StringStringDictionary : SerializableDictionary<string, string> { }
