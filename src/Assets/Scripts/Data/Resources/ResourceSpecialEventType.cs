/*
 * Groups four inspector-assigned ResourcesData lists of sprint entries. For each list it offers
 * lookup by index, lookup by id and a count. Every call goes through
 * Get<ResourcesDataListString>() and then GetData<ResourceSprintData>, so what happens on a bad
 * index or unknown id is decided there.
 */
using UnityEngine;

public class ResourceSpecialEventType : ScriptableObject
{
    [SerializeField]
    ResourcesData m_head2head;

    [SerializeField]
    ResourcesData m_hotlap;

    [SerializeField]
    ResourcesData m_smashlap;

    [SerializeField]
    ResourcesData m_se4;

    public ResourceSprintData GetHead2Head(int index)
    {
        return m_head2head.Get<ResourcesDataListString>().GetData<ResourceSprintData>(index);
    }

    /// <summary>
    /// Reads the m_hotlap list.
    /// </summary>
    public ResourceSprintData GetSocialChallenge(int index)
    {
        return m_hotlap.Get<ResourcesDataListString>().GetData<ResourceSprintData>(index);
    }

    /// <summary>
    /// Reads the m_smashlap list.
    /// </summary>
    public ResourceSprintData GetRevengeRace(int index)
    {
        return m_smashlap.Get<ResourcesDataListString>().GetData<ResourceSprintData>(index);
    }

    /// <summary>
    /// Reads the m_se4 list.
    /// </summary>
    public ResourceSprintData GetChallengeTrack(int index)
    {
        return m_se4.Get<ResourcesDataListString>().GetData<ResourceSprintData>(index);
    }

    public ResourceSprintData GetHead2Head(string id)
    {
        return m_head2head.Get<ResourcesDataListString>().GetData<ResourceSprintData>(id);
    }

    public ResourceSprintData GetSocialChallenge(string id)
    {
        return m_hotlap.Get<ResourcesDataListString>().GetData<ResourceSprintData>(id);
    }

    public ResourceSprintData GetRevengeRace(string id)
    {
        return m_smashlap.Get<ResourcesDataListString>().GetData<ResourceSprintData>(id);
    }

    public ResourceSprintData GetChallengeTrack(string id)
    {
        return m_se4.Get<ResourcesDataListString>().GetData<ResourceSprintData>(id);
    }

    /// <summary>
    /// Each count repeats the Get&lt;ResourcesDataListString&gt;() call on every read.
    /// </summary>
    public int GetHead2HeadCount { get { return m_head2head.Get<ResourcesDataListString>().DataCount; } }
    public int GetSocialChallengeCount { get { return m_hotlap.Get<ResourcesDataListString>().DataCount; } }
    public int GetRevengeRaceCount { get { return m_smashlap.Get<ResourcesDataListString>().DataCount; } }
    public int GetChallengeTrackCount { get { return m_se4.Get<ResourcesDataListString>().DataCount; } }
}
