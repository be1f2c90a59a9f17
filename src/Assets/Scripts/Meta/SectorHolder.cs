using UnityEngine;

/// <summary>
/// One sector of the meta map: its bounds in world units (x, and z for the grid's y), whether it is open,
/// and the object that holds its ground tiles.
/// </summary>
public class SectorHolder
{
    public ResourceSectorData sectorData;
    public GameObject holderObj;
    public float minX;
    public float maxX;
    public float minZ;
    public float maxZ;

    public bool SectorOpen { get; private set; }

    public SectorHolder(ResourceSectorData data, GameObject holder)
    {
        sectorData = data;
        holderObj = holder;
        minX = data.MinX;
        maxX = data.MaxX;
        minZ = data.MinY;
        maxZ = data.MaxY;
    }

    public bool Contains(int x, int y)
    {
        return x >= minX && x <= maxX && y >= minZ && y <= maxZ;
    }

    public void SetOpen(bool open)
    {
        SectorOpen = open;
    }
}
