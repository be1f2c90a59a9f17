using UnityEngine;

public class ResourceRoadTerrainData : ScriptableObject
{
    [SerializeField]
    string m_name;
    [SerializeField]
    string m_tip;
    [SerializeField]
    GrabTileSurfaceTypes m_surfaceType;
    [SerializeField]
    GrabTileRoadTypes m_roadType;
    [SerializeField]
    bool m_clear;
    [SerializeField]
    bool m_obstacles;
    [SerializeField]
    bool m_wet;
    [SerializeField]
    bool m_blocked;

    public string Name { get { return m_name; } }
    public string Tip { get { return m_tip; } }
    public GrabTileSurfaceTypes SurfaceType { get { return m_surfaceType; } }
    public GrabTileRoadTypes RoadType { get { return m_roadType; } }
    public bool Clear { get { return m_clear; } }
    public bool Obstacles { get { return m_obstacles; } }
    public bool Wet { get { return m_wet; } }
    public bool Blocked { get { return m_blocked; } }
}
