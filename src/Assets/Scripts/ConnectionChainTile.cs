/*
 * Holds one tile of a chain with the directions it is entered from and left by; Clone copies all
 * three fields, so both share one tile reference.
 */
using UnityEngine;

[System.Serializable]
public class ConnectionChainTile
{
    public GrabbableTile thisTile;
    public Direction fromDirection;
    public Direction toDirection;

    public ConnectionChainTile()
    {
    }

    public ConnectionChainTile Clone()
    {
        ConnectionChainTile aCT = new ConnectionChainTile();
        aCT.thisTile = thisTile;
        aCT.fromDirection = fromDirection;
        aCT.toDirection = toDirection;
        return aCT;
    }
}
