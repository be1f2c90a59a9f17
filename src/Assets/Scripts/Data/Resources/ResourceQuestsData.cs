using UnityEngine;

public class ResourceQuestsData : ScriptableObject
{
    [SerializeField]
    int m_skinID;
    [SerializeField]
    string m_questType1;
    [SerializeField]
    int m_questSprint1;
    [SerializeField]
    string m_questCity1;
    [SerializeField]
    float m_questTarget1;
    [SerializeField]
    string m_questDescription1;
    [SerializeField]
    string m_questType2;
    [SerializeField]
    int m_questSprint2;
    [SerializeField]
    string m_questCity2;
    [SerializeField]
    float m_questTarget2;
    [SerializeField]
    string m_questDescription2;
    [SerializeField]
    string m_questType3;
    [SerializeField]
    int m_questSprint3;
    [SerializeField]
    string m_questCity3;
    [SerializeField]
    float m_questTarget3;
    [SerializeField]
    string m_questDescription3;

    public int SkinID { get { return m_skinID; } }
    public string QuestType_1 { get { return m_questType1; } }
    public int QuestSprint_1 { get { return m_questSprint1; } }
    public string QuestCity_1 { get { return m_questCity1; } }
    public float QuestTarget_1 { get { return m_questTarget1; } }
    public string QuestDescription_1 { get { return m_questDescription1; } }
    public string QuestType_2 { get { return m_questType2; } }
    public int QuestSprint_2 { get { return m_questSprint2; } }
    public string QuestCity_2 { get { return m_questCity2; } }
    public float QuestTarget_2 { get { return m_questTarget2; } }
    public string QuestDescription_2 { get { return m_questDescription2; } }
    public string QuestType_3 { get { return m_questType3; } }
    public int QuestSprint_3 { get { return m_questSprint3; } }
    public string QuestCity_3 { get { return m_questCity3; } }
    public float QuestTarget_3 { get { return m_questTarget3; } }
    public string QuestDescription_3 { get { return m_questDescription3; } }
}
