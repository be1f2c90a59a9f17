/*
 * Holds an inspector-set array of constants and finds them by id through a dictionary that is
 * filled lazily.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResourceConstantsData : ScriptableObject
{
    [SerializeField]
    ConstantsData[] m_constants;

    [NonSerialized]
    int m_indexLookUp = 0;
    [NonSerialized]
    Dictionary<string, ConstantsData> dictionary = new Dictionary<string, ConstantsData>();

    public ConstantsData Get(string id)
    {
        ConstantsData constant;
        // On a miss, the scan resumes at m_indexLookUp, caching each entry until the id matches.
        // Looking up the third entry first caches three, so a later lookup of the second is a hit.
        // An unknown id scans to the end and returns TryGetValue's default.
        if (!dictionary.TryGetValue(id, out constant))
        {
            while (m_indexLookUp < m_constants.Length)
            {
                ConstantsData data = Get(m_indexLookUp);
                dictionary[data.ID] = data;
                m_indexLookUp++;

                if (data.ID == id)
                {
                    return data;
                }
            }
        }

        return constant;
    }
    public ConstantsData Get(int index)
    {
        return m_constants[index];
    }

    public int ConstantsCount { get { return m_constants.Length; } }
}
