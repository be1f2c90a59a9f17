/*
 * Asset pairing an id with a string array. BoxArray returns the serialized array itself.
 */
using UnityEngine;

public class ResourceBoxArrayData : ScriptableObject
{
    [SerializeField]
    string m_arrayID;
    [SerializeField]
    string[] m_array;


    public string ArrayID { get { return m_arrayID; } }
    public string[] BoxArray { get { return m_array; } }
}
