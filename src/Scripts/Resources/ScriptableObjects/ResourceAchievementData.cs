/*
 * Holds one achievement's data as private serialized fields exposed through read-only properties.
 * The data is an ID, texts and a type, then three tiers that each have a target, reward amount,
 * reward currency and XP reward, plus a Google and an iTunes achievement string per tier.
 */
using UnityEngine;
/// <summary>
/// Script for ResourceAchievement ScriptableObjects
/// </summary>
public class ResourceAchievementData : ScriptableObject
{
    [SerializeField]
    private string m_id;

    [SerializeField]
    private string m_title;

    [SerializeField]
    private string m_desc;

    [SerializeField]
    private string m_type;

    /// <summary>
    /// Fields ending in the same number belong to one tier: its target, reward, currency type and
    /// XP reward.
    /// </summary>
    [SerializeField]
    private int m_target1;

    [SerializeField]
    private int m_reward1;

    [SerializeField]
    private RewardType m_currencyType1;

    [SerializeField]
    private int m_xpReward1;

    [SerializeField]
    private int m_target2;

    [SerializeField]
    private int m_reward2;

    [SerializeField]
    private RewardType m_currencyType2;

    [SerializeField]
    private int m_xpReward2;

    [SerializeField]
    private int m_target3;

    [SerializeField]
    private int m_reward3;

    [SerializeField]
    private RewardType m_currencyType3;

    [SerializeField]
    private int m_xpReward3;

    /// <summary>
    /// Exposed as CompletedDescription.
    /// </summary>
    [SerializeField]
    private string m_cdesc;

    /// <summary>
    /// Per-tier platform strings: the suffix matches the tier number of the target and reward
    /// fields.
    /// </summary>
    [SerializeField]
    private string m_ach_google_1;

    [SerializeField]
    private string m_ach_itunes_1;

    [SerializeField]
    private string m_ach_google_2;

    [SerializeField]
    private string m_ach_itunes_2;

    [SerializeField]
    private string m_ach_google_3;

    [SerializeField]
    private string m_ach_itunes_3;

    /// <summary>
    /// Properties have getters only, so values come solely from the serialized asset and cannot be
    /// changed through this type.
    /// </summary>
    public string AchievementID { get { return m_id; } }

    public string Title { get { return m_title; } }

    public string Description { get { return m_desc; } }

    public string Type { get { return m_type; } }

    public int Target1 { get { return m_target1; } }

    public int Reward1 { get { return m_reward1; } }

    public int Target2 { get { return m_target2; } }

    public int Reward2 { get { return m_reward2; } }

    public int Target3 { get { return m_target3; } }

    public int Reward3 { get { return m_reward3; } }

    public string CompletedDescription { get { return m_cdesc; } }

    public string AchievementGoogle_1 { get { return m_ach_google_1; } }

    public string AchievementITunes_1 { get { return m_ach_itunes_1; } }

    public string AchievementGoogle_2 { get { return m_ach_google_2; } }

    public string AchievementITunes_2 { get { return m_ach_itunes_2; } }

    public string AchievementGoogle_3 { get { return m_ach_google_3; } }

    public string AchievementITunes_3 { get { return m_ach_itunes_3; } }

    public RewardType CurrencyType_1 { get { return m_currencyType1; } }

    public RewardType CurrencyType_2 { get { return m_currencyType2; } }

    public RewardType CurrencyType_3 { get { return m_currencyType3; } }

    public int XPReward_1 { get { return m_xpReward1; } }

    public int XPReward_2 { get { return m_xpReward2; } }

    public int XPReward_3 { get { return m_xpReward3; } }
}
