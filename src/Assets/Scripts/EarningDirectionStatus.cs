public enum EarningDirectionStatus
{
    Unconnected,
    None = Unconnected, // the idle earnings' reset state: a tile no earning runs through, as the line look tests it
    Possible,
    Earning
}
