public enum CompoundTextureQuality
{
    High,
    Low
}
