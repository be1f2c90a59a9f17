/*
 * Holds one connection from a source base: the chain of tiles along it, the base it reaches, the
 * last base reached and a connectionToMain flag. Clone builds a separate record, so its chain list
 * can be changed without touching the original list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CityBaseConnection
{
    [SerializeField]
    private CityBaseTileHandler _sourceBase;
    public List<ConnectionChainTile> connectedChain = new List<ConnectionChainTile>();

    public CityBaseTileHandler connectedBase, lastConnectedBase;
    public bool connectionToMain;

    public CityBaseConnection(CityBaseTileHandler sourceBase)
    {
        _sourceBase = sourceBase;
    }

    public CityBaseTileHandler SourceBase { get { return _sourceBase; } }

    /// <summary>
    /// Each chain tile is copied through its own Clone, but the two base references are shared with
    /// the original rather than copied.
    /// </summary>
    public CityBaseConnection Clone()
    {
        CityBaseConnection cityBaseConnection = new CityBaseConnection(_sourceBase);

        for (int i = 0; i < connectedChain.Count; i++)
        {
            cityBaseConnection.connectedChain.Add(connectedChain[i].Clone());
        }

        cityBaseConnection.connectedBase = connectedBase;
        cityBaseConnection.lastConnectedBase = lastConnectedBase;
        cityBaseConnection.connectionToMain = connectionToMain;

        return cityBaseConnection;
    }
}
