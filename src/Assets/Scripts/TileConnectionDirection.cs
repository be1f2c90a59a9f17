/// <summary>
/// A way through a grab tile: the road joins the side directionIn to the side directionOut.
/// </summary>
[System.Serializable]
public class TileConnectionDirection
{
    public Direction directionIn;
    public Direction directionOut;

    public TileConnectionDirection()
    {
    }

    public TileConnectionDirection(Direction dirIn, Direction dirOut)
    {
        directionIn = dirIn;
        directionOut = dirOut;
    }
}
