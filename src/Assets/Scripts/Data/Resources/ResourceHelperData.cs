using UnityEngine;

public class ResourceHelperData : ScriptableObject
{
    [SerializeField]
    string m_screen;
    [SerializeField]
    string m_topic;
    [SerializeField]
    string m_panelType;
    [SerializeField]
    string m_shortText;
    [SerializeField]
    string m_longText;
    [SerializeField]
    string m_navigationScreen;
    [SerializeField]
    bool m_overlay;
    [SerializeField]
    bool m_firstRun;
    [SerializeField]
    bool m_always;
    [SerializeField]
    bool m_longPerSession;
    [SerializeField]
    bool m_showOnce;

    public string Screen { get { return m_screen; } }
    public string Topic { get { return m_topic; } }
    public string PanelType { get { return m_panelType; } }
    public string ShortText { get { return m_shortText; } }
    public string LongText { get { return m_longText; } }
    public string NavigationScreen { get { return m_navigationScreen; } }
    public bool Overlay { get { return m_overlay; } }
    public bool FirstRun { get { return m_firstRun; } }
    public bool Always { get { return m_always; } }
    public bool LongPerSession { get { return m_longPerSession; } }
    public bool ShowOnce { get { return m_showOnce; } }
}
