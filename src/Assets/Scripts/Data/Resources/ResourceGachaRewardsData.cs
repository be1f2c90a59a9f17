using UnityEngine;

public class ResourceGachaRewardsData : ScriptableObject
{
    [SerializeField]
    int m_gacha;

    public int Gacha { get { return m_gacha; } }
}
