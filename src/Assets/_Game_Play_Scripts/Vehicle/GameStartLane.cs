public enum GameStartLane
{
    Left,
    Right
}
