using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game data tables, each loaded from Resources/Data when it is first asked for.
/// </summary>
public static class StickJsonData
{
    static Dictionary<string, ScriptableObject> tables = new Dictionary<string, ScriptableObject>();

    static T Table<T>(string name) where T : ScriptableObject
    {
        ScriptableObject table;
        if (!tables.TryGetValue(name, out table) || table == null)
        {
            table = Resources.Load<T>("Data/" + name);
            tables[name] = table;
        }
        return (T)table;
    }

    public static ResourceConstantsData Constants { get { return Table<ResourceConstantsData>("Constants"); } }
    public static ResourcesDataListString Cities { get { return Table<ResourcesDataListString>("Cities"); } }
    public static ResourceDataListInt Tracks { get { return Table<ResourceDataListInt>("Tracks"); } }
    public static ResourceDataListInt Sprints { get { return Table<ResourceDataListInt>("Sprints"); } }
    public static ResourceDataListInt Drivers { get { return Table<ResourceDataListInt>("Drivers"); } }
    public static ResourcesDataListString Achievements { get { return Table<ResourcesDataListString>("Achievements"); } }
    public static ResourcesDataListString Bundles { get { return Table<ResourcesDataListString>("Bundles"); } }
    public static ResourcesDataListString Boxes { get { return Table<ResourcesDataListString>("Boxes"); } }
    public static ResourcesDataListString BoxArrays { get { return Table<ResourcesDataListString>("BoxArrays"); } }
    public static ResourcesDataListString HardCurrency { get { return Table<ResourcesDataListString>("HardCurrency"); } }
    public static ResourcesDataListString SoftCurrency { get { return Table<ResourcesDataListString>("SoftCurrency"); } }
    public static ResourcesDataListString Upsells { get { return Table<ResourcesDataListString>("Upsells"); } }
    public static ResourcesDataListString DailyDeals { get { return Table<ResourcesDataListString>("DailyDeals"); } }
    public static ResourcesDataListString TilePacks { get { return Table<ResourcesDataListString>("TilePacks"); } }
    public static ResourcesDataListString SkinOdds { get { return Table<ResourcesDataListString>("SkinOdds"); } }
    public static ResourcesDataListString Skins { get { return Table<ResourcesDataListString>("Skins"); } }
    public static ResourcesDataListString Quests { get { return Table<ResourcesDataListString>("Quests"); } }
    public static ResourcesDataListString Rewards { get { return Table<ResourcesDataListString>("Rewards"); } }
    public static ResourcesDataListString RewardedVideos { get { return Table<ResourcesDataListString>("RewardedVideos"); } }
    public static ResourcesDataListString IdleEarns { get { return Table<ResourcesDataListString>("IdleEarns"); } }
    public static ResourcesDataListString Maps { get { return Table<ResourcesDataListString>("Maps"); } }
    public static ResourcesDataListString Roads { get { return Table<ResourcesDataListString>("Roads"); } }
    public static ResourcesDataListString Sectors { get { return Table<ResourcesDataListString>("Sectors"); } }
    public static ResourcesDataListString SECategories { get { return Table<ResourcesDataListString>("SECategories"); } }

    public static ResourceSpecialEventType GetSpecialEvents(int index)
    {
        return Table<ResourceSpecialEventType>("SpecialEvents_" + index);
    }

    public static ResourcesDataListString GetHelpers()
    {
        return Table<ResourcesDataListString>("Helpers");
    }

    /// <summary>
    /// Lets go of every loaded table and entry; they load again when next asked for.
    /// </summary>
    public static void UnloadAll()
    {
        foreach (ScriptableObject table in tables.Values)
        {
            ResourcesDataList list = table as ResourcesDataList;
            if (list != null)
            {
                list.UnloadAll();
            }
            Resources.UnloadAsset(table);
        }
        tables.Clear();
    }
}
