/// <summary>
/// Brings the tiles a player placed on an older version of the map into the current one: a saved tile that no
/// road tile of this version matches is taken off the map.
/// </summary>
public static class MapMigrator
{
    public static bool DidMakeChanges { get; private set; }

    public static void MigrateMap()
    {
        ResourceMetaTiles mapData = StickJsonData.Maps.GetData<ResourceMetaTiles>(0);
        MetaRoadTileManager roadTileMan = SpeedwayGameManager.Instance.roadTileMan;
        DidMakeChanges = false;

        for (int x = mapData.XMin; x <= mapData.XMax; x++)
        {
            for (int y = mapData.YMin; y <= mapData.YMax; y++)
            {
                string locType = string.Format("SprintTileLoc_Type_{0}_{1}", x, y);
                string locSurf = string.Format("SprintTileLoc_Surf_{0}_{1}", x, y);

                if (StickPlayerPrefs.HasKey(locType))
                {
                    int roadType = StickPlayerPrefs.GetInt(locType);
                    int surfType = StickPlayerPrefs.GetInt(locSurf);

                    if (roadType != 0 && !roadTileMan.allTileItems.Exists(t => (int)t.thisRoadType == roadType && (int)t.thisSurfType == surfType))
                    {
                        StickPlayerPrefs.DeleteKey(locType);
                        StickPlayerPrefs.DeleteKey(locSurf);
                        DidMakeChanges = true;
                    }
                }
            }
        }

        StickPlayerPrefs.Save();
    }
}
