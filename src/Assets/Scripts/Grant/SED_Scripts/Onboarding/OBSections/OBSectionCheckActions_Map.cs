public enum OBSectionCheckActions_Map
{
    Map_Entered,
    Edit_Entered,
    Edit_Saved,
    Gacha_Step,
    Gacha_Closed,
    Box_Popup_Closed,
    Profile_Entered,
    Achievement_Collected,
    SE_Activated
}
