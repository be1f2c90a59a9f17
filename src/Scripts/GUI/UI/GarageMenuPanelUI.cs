public class GarageMenuPanelUI : SprintUIScreen
{
}
