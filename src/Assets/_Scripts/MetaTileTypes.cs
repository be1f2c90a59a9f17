public enum MetaTileTypes
{
    Clear,
    Obstacles,
    Wet,
    Blocked
}
