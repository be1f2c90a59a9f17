public class TileTraderUI : SprintUIScreen
{
}
