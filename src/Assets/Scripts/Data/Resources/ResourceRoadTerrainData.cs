using UnityEngine;

public class ResourceRoadTerrainData : ScriptableObject
{
    [SerializeField]
    bool m_clear;
    [SerializeField]
    bool m_obstacles;
    [SerializeField]
    bool m_wet;
    [SerializeField]
    bool m_blocked;

    public bool Clear { get { return m_clear; } }
    public bool Obstacles { get { return m_obstacles; } }
    public bool Wet { get { return m_wet; } }
    public bool Blocked { get { return m_blocked; } }
}
