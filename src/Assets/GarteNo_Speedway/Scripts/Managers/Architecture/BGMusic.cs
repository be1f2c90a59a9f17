public enum BGMusic
{
    MenuLoop,
    EditmapLoop
}
