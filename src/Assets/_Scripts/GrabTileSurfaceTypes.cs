public enum GrabTileSurfaceTypes
{
    Dirt = 1,
    Asphalt = 2
}
