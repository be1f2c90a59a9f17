public enum ScreenShotTypes
{
    Victory,
    Profile
}
