public enum EarningDirectionStatus
{
    None,
    Unconnected,
    Possible,
    Earning
}
