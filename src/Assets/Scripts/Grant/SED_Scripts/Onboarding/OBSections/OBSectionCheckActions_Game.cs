public enum OBSectionCheckActions_Game
{
    Pre_Race,
    Drama_Intro,
    Rolling_Start,
    Racing,
    Crashed,
    Loss,
    Victory,
    Up_Swipe,
    Left_Swipe,
    Right_Swipe,
    RouteNum
}
