using UnityEngine;

public class ResourceMetaTiles : ScriptableObject
{
    [SerializeField]
    int m_xMin;
    [SerializeField]
    int m_xMax;
    [SerializeField]
    int m_yMin;
    [SerializeField]
    int m_yMax;

    public int XMin { get { return m_xMin; } }
    public int XMax { get { return m_xMax; } }
    public int YMin { get { return m_yMin; } }
    public int YMax { get { return m_yMax; } }
}
