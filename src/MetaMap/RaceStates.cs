public enum RaceStates
{
    None,
    Loading,
    ReadyToRace,
    Pre_Race,
    Racing,
    Crashed,
    Crash_Complete,
    Race_Complete
}
