/*
 * Serializable data holding a per-level token count and an ordered list of those levels.
 */
using System.Collections.Generic;

[System.Serializable]
public class TokenGachaRewards
{
    public int tokenForGacha;
}

[System.Serializable]
public class GachaTokenProgression
{
    public List<TokenGachaRewards> allLevels = new List<TokenGachaRewards>();
}
