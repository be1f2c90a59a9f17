public enum LineConnectionState
{
    Unconnected,
    Connected,
    Disconnected,
    Earning,
    Possible_Earning
}
