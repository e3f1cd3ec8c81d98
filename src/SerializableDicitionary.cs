/*
 * String-to-float map that the inspector can serialize, backed by a list with linear lookups. Find
 * returns 0 for a missing key, which cannot be told apart from a stored 0; Contains separates the
 * two cases. Add does not check for duplicates, and lookups return the first match.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SerializableDicitionary
{
    [SerializeField]
    List<Pair> pairs;

    public float Find(string key)
    {
        foreach (var pair in pairs)
        {
            if (pair.key == key)
            {
                return pair.value;
            }
        }

        return 0;
    }

    public bool Contains(string key)
    {
        foreach (var pair in pairs)
        {
            if (pair.key == key)
            {
                return true;
            }
        }

        return false;
    }

    public void Add(string key, float value)
    {
        pairs.Add(new Pair(key, value));
    }

    public float this[string key]
    {
        get => Find(key);
        set
        {
            if (Contains(key))
            {
                // Pair is a class, so setting value on the found instance updates the list entry
                // itself.
                pairs.Find(p => p.key == key).value = value;
            }
            else
            {
                Add(key, value);
            }
        }
    }

    [System.Serializable]
    public class Pair
    {
        public string key;
        public float value;

        public Pair() { }

        public Pair(string key, float value)
        {
            this.key = key;
            this.value = value;
        }
    }



}
