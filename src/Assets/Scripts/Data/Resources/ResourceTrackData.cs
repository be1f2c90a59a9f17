using UnityEngine;

public class ResourceTrackData : ScriptableObject
{
    [SerializeField]
    int m_trackID;
    [SerializeField]
    string m_trackName;
    [SerializeField]
    TrackRouteData[] m_trackRoute;

    public int TrackID { get { return m_trackID; } }
    public string TrackName { get { return m_trackName; } }
    /// <summary>The track's tiles in racing order, from the start tile to the finish tile.</summary>
    public TrackRouteData[] TrackRoute { get { return m_trackRoute; } }
}
