/*
 * Two-level dictionary keyed by T1 then T2; its indexer adds an empty inner map for an unknown
 * outer key, and the two-key check returns false when that outer key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiKeyDictionary<T1, T2, T3>: Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!this.ContainsKey(key))
                base.Add(key, new Dictionary<T2, T3>());
            Dictionary<T2, T3> val;
            this.TryGetValue(key, out val);
            return val;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> val;
        this.TryGetValue(key1, out val);
        if (val == null) return false;
        return val.ContainsKey(key2);
    }
}
