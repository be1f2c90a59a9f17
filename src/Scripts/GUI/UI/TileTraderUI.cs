/// <summary>
/// The tile trader panel, opened over the edit view (MetaMapUIManager.OpenTraderPanel) and shut with
/// MetaMapUIManager.CloseTraderPanel.
/// </summary>
public class TileTraderUI : SprintUIScreen
{
}
