public enum QuestType
{
    Beat,
    Time,
    XP,
    Stars,
    Crash,
    Complete,
    Share,
    Collect
}
