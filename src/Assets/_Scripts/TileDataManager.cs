/// <summary>
/// The saved road tile placements of the map: one road type and one surface per grid cell, kept in the save file
/// as SprintTileLoc_Type_{x}_{y} and SprintTileLoc_Surf_{x}_{y}. A cell with no tile reads -99.
/// </summary>
public static class TileDataManager
{
    public const int NoTile = -99;

    static string TypeKey(int x, int y)
    {
        return string.Format("SprintTileLoc_Type_{0}_{1}", x, y);
    }

    static string SurfaceKey(int x, int y)
    {
        return string.Format("SprintTileLoc_Surf_{0}_{1}", x, y);
    }

    public static int GetTileTypeID(int x, int y)
    {
        return StickPlayerPrefs.GetInt(TypeKey(x, y), NoTile);
    }

    public static GrabTileSurfaceTypes GetTileSurface(int x, int y)
    {
        return (GrabTileSurfaceTypes)StickPlayerPrefs.GetInt(SurfaceKey(x, y), NoTile);
    }

    public static void SetTileData(GrabTileRoadTypes roadType, GrabTileSurfaceTypes surfaceType, int x, int y)
    {
        StickPlayerPrefs.SetInt(TypeKey(x, y), (int)roadType);
        StickPlayerPrefs.SetInt(SurfaceKey(x, y), (int)surfaceType);
    }

    public static void SetTileDataAndSave(GrabTileRoadTypes roadType, GrabTileSurfaceTypes surfaceType, int x, int y)
    {
        SetTileData(roadType, surfaceType, x, y);
        StickPlayerPrefs.Save();
    }

    public static void DeleteTileDataAtCoordinates(int x, int y)
    {
        StickPlayerPrefs.DeleteKey(TypeKey(x, y));
        StickPlayerPrefs.DeleteKey(SurfaceKey(x, y));
    }

    public static void DeleteTileDataAtCoordinatesAndSave(int x, int y)
    {
        DeleteTileDataAtCoordinates(x, y);
        StickPlayerPrefs.Save();
    }
}
