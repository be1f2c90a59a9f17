public enum RaceFormats
{
    Head_to_Head,
    Elimination_Race,
    Revenge_Race,
    Special_Event_4
}
