public enum TokenReceiveLocations
{
    From_Bases
}
