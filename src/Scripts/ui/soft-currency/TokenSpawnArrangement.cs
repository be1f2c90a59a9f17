[System.Serializable]
public class TokenSpawnArrangement
{
}
