public enum DriftState
{
    Drifting,
    Holding,
    Righting
}
