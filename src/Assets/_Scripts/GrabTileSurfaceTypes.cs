public enum GrabTileSurfaceTypes
{
    Dirt
}
