public enum HelperSizeType
{
    Min,
    Max
}
