using UnityEngine;

public class ResourceSectorData : ScriptableObject
{
    [SerializeField]
    string m_id;
    [SerializeField]
    int m_unlockLevel;
    [SerializeField]
    int m_minX;
    [SerializeField]
    int m_maxX;
    [SerializeField]
    int m_minY;
    [SerializeField]
    int m_maxY;
    [SerializeField]
    string[] m_wetTiles;     // "{x}_{y}" of the river tiles in this sector

    public string ID { get { return m_id; } }
    public int UnlockLevel { get { return m_unlockLevel; } }
    public int MinX { get { return m_minX; } }
    public int MaxX { get { return m_maxX; } }
    public int MinY { get { return m_minY; } }
    public int MaxY { get { return m_maxY; } }
    public string[] WetTiles { get { return m_wetTiles; } }
}
