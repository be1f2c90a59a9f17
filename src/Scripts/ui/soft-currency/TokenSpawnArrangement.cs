/// <summary>Which animation a spawned currency token plays.</summary>
public enum TokenSpawnArrangement
{
    Standard,
    Currency_Rotate,
    Sparkle
}
