using UnityEngine;

public class ResourceSpecialEventCategoryData : ScriptableObject
{
    [SerializeField]
    string m_categoryID;
    [SerializeField]
    float m_expireTime;
    [SerializeField]
    int m_loopCount;
    [SerializeField]
    float m_timePerAd;
    [SerializeField]
    RacingLevel m_preReqLevel;
    [SerializeField]
    int m_preReqCount;

    public string CategoryID { get { return m_categoryID; } }
    public float ExpireTime { get { return m_expireTime; } }
    public int LoopCount { get { return m_loopCount; } }
    public float TimePerAd { get { return m_timePerAd; } }
    public RacingLevel PreReq_Level { get { return m_preReqLevel; } }
    public int PreReq_Count { get { return m_preReqCount; } }
}
