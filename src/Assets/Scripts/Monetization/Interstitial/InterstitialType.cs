public enum InterstitialType
{
    CameraCrash,
    PostRace,
    ReturnMap
}
