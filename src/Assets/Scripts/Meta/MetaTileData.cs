/// <summary>
/// One square of the meta map grid: its coordinates, the sector it lies in, its terrain and the city or base on it.
/// </summary>
public class MetaTileData
{
    public int xCoord;
    public int yCoord;
    public int sector;
    public MetaTileTypes tileType = MetaTileTypes.Clear;
    public string cityBaseID = string.Empty;
    public bool isMainBase;

    public MetaTileData(int x, int y, int sectorIndex)
    {
        xCoord = x;
        yCoord = y;
        sector = sectorIndex;
    }
}
