using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The country flags a player or an opponent can show, by country code.
/// </summary>
[CreateAssetMenu(menuName = "Data/Flag Data")]
public class FlagData : ScriptableObject
{
    [Serializable]
    public class FlagItem
    {
        public string countryCode;
        public Sprite flagSprite;
    }

    public List<FlagItem> allFlags = new List<FlagItem>();

    public Sprite GetFlagSpriteForID(string countryCode)
    {
        FlagItem flag = allFlags.Find(x => x.countryCode == countryCode);
        return flag != null ? flag.flagSprite : null;
    }

    public Sprite GetRandomFlagSprite()
    {
        return allFlags[UnityEngine.Random.Range(0, allFlags.Count)].flagSprite;
    }
}
