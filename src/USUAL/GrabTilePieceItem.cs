[System.Serializable]
public class GrabTilePieceItem
{
}
