using System.Collections.Generic;
using UnityEngine;

namespace SerializableVars
{
    /// <summary>
    /// A list-backed name-to-clip map that Unity can serialize. Lookups are linear and the first
    /// matching name wins; a missing name gives null.
    /// </summary>
    [System.Serializable]
    public class AudioDictionary
    {
        [SerializeField]
        List<Pair> pairs;

        public AudioClip Find(string key)
        {
            foreach (var pair in pairs)
            {
                if (pair.key == key)
                {
                    return pair.value;
                }
            }

            return null;
        }

        [System.Serializable]
        public class Pair
        {
            public string key;
            public AudioClip value;

            public Pair() { }

            public Pair(string key, AudioClip value)
            {
                this.key = key;
                this.value = value;
            }
        }
    }
}
