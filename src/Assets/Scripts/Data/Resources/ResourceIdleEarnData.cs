using UnityEngine;

public class ResourceIdleEarnData : ScriptableObject
{
    [SerializeField]
    int m_level;
    [SerializeField]
    int m_upgradeCost;
    [SerializeField]
    RewardType m_currencyType;
    [SerializeField]
    int m_xpReward;
    [SerializeField]
    float m_cap;
    [SerializeField]
    float m_speed;
    [SerializeField]
    int m_capGain;
    [SerializeField]
    int m_speedGain;
    [SerializeField]
    float m_capFill;
    [SerializeField]
    float m_speedFill;

    public int Level { get { return m_level; } }
    public int UpgradeCost { get { return m_upgradeCost; } }
    public RewardType CurrencyType { get { return m_currencyType; } }
    public int XPReward { get { return m_xpReward; } }
    public float Cap { get { return m_cap; } }
    public float Speed { get { return m_speed; } }
    public int CapGain { get { return m_capGain; } }
    public int SpeedGain { get { return m_speedGain; } }
    public float CapFill { get { return m_capFill; } }
    public float SpeedFill { get { return m_speedFill; } }
}
