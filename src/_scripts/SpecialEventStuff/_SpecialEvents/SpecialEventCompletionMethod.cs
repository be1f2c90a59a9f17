public enum SpecialEventCompletionMethod
{
    Expired,
    Time_Out,
    Stick_Challenge
}
