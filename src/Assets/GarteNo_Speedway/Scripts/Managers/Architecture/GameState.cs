public enum GameState
{
    Loading,
    Menu,
    Game
}
