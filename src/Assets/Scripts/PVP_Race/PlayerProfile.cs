/*
 * Serializable string fields identifying a player: id, version, skin, race number, nickname and
 * country.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayerProfile
{
    public string userID;
    public string versionID;
    public string currentSkin;
    public string raceNum;
    public string raceNick;

    public string countryID;
}
