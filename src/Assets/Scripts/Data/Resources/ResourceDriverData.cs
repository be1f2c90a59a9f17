/*
 * Serialized asset describing one driver: a numeric id, first, last and nick names, a vehicle skin
 * id and race number, string entries for helmet, face, hair and accessory parts, a post-race
 * speech and seven colors. Every property returns its field unchanged and does no lookup or
 * conversion, so the meaning of each string entry is left to the code that reads it.
 */
using UnityEngine;

public class ResourceDriverData : ScriptableObject
{
    [SerializeField]
    int m_driverID;
    [SerializeField]
    string m_driverFirstName;
    [SerializeField]
    string m_driverLastName;
    [SerializeField]
    string m_driverNickname;
    [SerializeField]
    string m_vehicleSkinID;
    /// <summary>
    /// Kept as a string, so whatever text the asset holds passes through unchanged.
    /// </summary>
    [SerializeField]
    string m_raceNumber;

    /// <summary>
    /// These part and colour entries are strings rather than Color values, unlike the Color fields
    /// below.
    /// </summary>
    [SerializeField]
    string m_helmetRender;
    [SerializeField]
    string m_helmetBaseClr1;
    [SerializeField]
    string m_helmetBaseClr2;
    [SerializeField]
    string m_helmetBaseClr3;

    [SerializeField]
    string m_neckBrace;

    [SerializeField]
    string m_eyesOutline;
    [SerializeField]
    string m_eyesSkin;
    [SerializeField]
    string m_noseRender;

    [SerializeField]
    string m_noseClr;

    [SerializeField]
    string m_hair;

    [SerializeField]
    string m_hairRender;
    [SerializeField]
    string m_beardRender;
    [SerializeField]
    string m_beardClr;
    [SerializeField]
    string m_moustacheRender;
    [SerializeField]
    string m_moustacheClr;

    [SerializeField]
    string m_accessory;

    [SerializeField]
    string m_postRaceWinSpeech;

    /// <summary>
    /// ColorUsage(false) hides the alpha channel in the inspector picker, but the stored Color
    /// still carries an alpha component.
    /// </summary>
    [SerializeField, ColorUsage(false)]
    Color m_skinColor;
    [SerializeField, ColorUsage(false)]
    Color m_hairColor;
    [SerializeField, ColorUsage(false)]
    Color m_eyeBrowsColor;
    [SerializeField, ColorUsage(false)]
    Color m_facialHairColor;
    [SerializeField, ColorUsage(false)]
    Color m_color1;
    [SerializeField, ColorUsage(false)]
    Color m_color2;
    [SerializeField, ColorUsage(false)]
    Color m_color3;

    public int DriverID { get { return m_driverID; } }
    public string DriverFirstName { get { return m_driverFirstName; } }
    public string DriverLastName { get { return m_driverLastName; } }
    public string DriverNickname { get { return m_driverNickname; } }
    public string VehicleSkinID { get { return m_vehicleSkinID; } }
    public string RaceNumber { get { return m_raceNumber; } }
    public string PostRaceWinSpeech { get { return m_postRaceWinSpeech; } }
    public Color SkinColor { get { return m_skinColor; } }
    public Color HairColor { get { return m_hairColor; } }
    public Color EyeBrowsColor { get { return m_eyeBrowsColor; } }
    public Color FacialHairColor { get { return m_facialHairColor; } }
    public Color Color1 { get { return m_color1; } }
    public Color Color2 { get { return m_color2; } }
    public Color Color3 { get { return m_color3; } }
    public string HelmetRender { get { return m_helmetRender; } }
    public string HelmetBaseClr1 { get { return m_helmetBaseClr1; } }
    public string HelmetBaseClr2 { get { return m_helmetBaseClr2; } }
    public string HelmetBaseClr3 { get { return m_helmetBaseClr3; } }
    public string NeckBrace { get { return m_neckBrace; } }
    public string EyesOutline { get { return m_eyesOutline; } }
    public string EyesSkin { get { return m_eyesSkin; } }
    public string NoseRender { get { return m_noseRender; } }
    public string Hair { get { return m_hair; } }
    public string HairRender { get { return m_hairRender; } }
    public string BeardRender { get { return m_beardRender; } }
    public string BeardClr { get { return m_beardClr; } }
    public string MoustacheRender { get { return m_moustacheRender; } }
    public string MoustacheClr { get { return m_moustacheClr; } }
    public string NoseClr { get { return m_noseClr; } }
    public string Accessory { get { return m_accessory; } }
}
