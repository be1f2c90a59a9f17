public enum TrackSurfaceTypes
{
    Default
}
