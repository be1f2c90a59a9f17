using UnityEngine;

/// <summary>
/// Read-only city entry authored as an asset, whose properties return stored values unchanged. The
/// lowercase x and y read the serialized _x and _y.
/// </summary>
public class ResourceCityData : ScriptableObject
{
    [SerializeField]
    string m_id;
    [SerializeField]
    string m_cityName;
    [SerializeField]
    string m_stadiumName;
    [SerializeField]
    int _x;     //These are not the standard c# X/Y conventions these are the Vita icon coordinates X and Y
    [SerializeField]
    int _y;
    [SerializeField]
    string m_lbITunes;
    [SerializeField]
    string m_lbGoogle;
    [SerializeField]
    int m_xpReward;

    public string ID { get { return m_id; } }
    public int x { get { return _x; } }   //These are not the standard c# X/Y conventions these are the Vita icon coordinates X and Y
    public int y { get { return _y; } }
    public string CityName { get { return m_cityName; } }
    public string StadiumName { get { return m_stadiumName; } }
    public string LB_ITunes { get { return m_lbITunes; } }
    public string LB_Google { get { return m_lbGoogle; } }
    public int XPReward { get { return m_xpReward; } }
}
