using UnityEngine;

public class ResourceRVideoData : ScriptableObject
{
    [SerializeField]
    string m_rVideoID;
    [SerializeField]
    int m_timer;
    [SerializeField]
    bool m_useVideo;

    public string RVideoID { get { return m_rVideoID; } }
    public int Timer { get { return m_timer; } }
    public bool UseVideo { get { return m_useVideo; } }
}
