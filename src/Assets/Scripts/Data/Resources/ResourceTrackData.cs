using UnityEngine;

public class ResourceTrackData : ScriptableObject
{
    [SerializeField]
    int m_trackID;
    [SerializeField]
    string m_trackName;

    public int TrackID { get { return m_trackID; } }
    public string TrackName { get { return m_trackName; } }
}
