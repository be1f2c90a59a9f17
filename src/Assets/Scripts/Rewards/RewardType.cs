public enum RewardType
{
    Soft_Currency,
    Hard_Currency,
    Nuts,
    ExperiencePoints,
    XP_Box,
    Daily_Box,
    Parts,
    Preset_Tiles
}
