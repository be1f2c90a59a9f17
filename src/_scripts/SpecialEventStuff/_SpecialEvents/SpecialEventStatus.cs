public enum SpecialEventStatus
{
    None,
    Unlocked,
    Waiting
}
