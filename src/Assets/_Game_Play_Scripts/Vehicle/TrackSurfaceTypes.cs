public enum TrackSurfaceTypes
{
    Default,
    Asphalt
}
