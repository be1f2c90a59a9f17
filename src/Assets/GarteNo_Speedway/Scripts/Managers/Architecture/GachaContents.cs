using System.Collections.Generic;

/// <summary>
/// What an opened box gave the player, for the rewards screens to show.
/// </summary>
public class GachaContents
{
    public ResourceBoxesData boxData;
    public bool fastTracked;

    public int softCurrency;
    public int hardCurrency;
    public List<SkinPartDisplayData> partItem = new List<SkinPartDisplayData>();
    public List<GrabTilePieceItem> tileItems = new List<GrabTilePieceItem>();
}
