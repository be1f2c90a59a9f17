public static class MapMigrator
{
    public static bool DidMakeChanges { get; private set; }
}
