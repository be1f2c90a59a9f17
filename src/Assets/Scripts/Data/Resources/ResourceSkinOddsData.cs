using UnityEngine;

public class ResourceSkinOddsData : ScriptableObject
{
    [SerializeField]
    string m_rewardID;
    [SerializeField]
    string m_skinID;
    [SerializeField]
    int m_amount;

    public string RewardID { get { return m_rewardID; } }
    public string SkinID { get { return m_skinID; } }
    public int Amount { get { return m_amount; } }
}
