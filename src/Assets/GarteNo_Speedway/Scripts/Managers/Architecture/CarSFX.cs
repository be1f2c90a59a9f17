public enum CarSFX
{
    None
}
