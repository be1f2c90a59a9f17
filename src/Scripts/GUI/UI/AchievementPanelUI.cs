public class AchievementPanelUI : SprintUIScreen
{
}
