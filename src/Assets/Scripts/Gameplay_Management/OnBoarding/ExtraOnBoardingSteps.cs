public enum ExtraOnBoardingSteps
{
    None,
    Rookie_Shortlands_Race,
    Pro_Shortlands_Race,
    Elite_Shortlands_Race,
    Rookie_Burley_Race,
    Play_Wolf_Point,
    First_Revenge_Race,
    Open_Daily_Box,
    Connect_Bobby_Lake,
    Achievement_Collect,
    Fast_Track_Box,
    Rookie_Bobby_Lake
}
