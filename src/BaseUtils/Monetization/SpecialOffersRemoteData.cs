using System;

/// <summary>
/// The remote-config values of one special offer bundle.
/// </summary>
public class SpecialOffersRemoteData
{
    public string offerId;
    public string configId;
    public bool FirstPurchase;
    public bool RepeatPurchase;
    public int XpLevel;
    public int Cooldown;
    public int TimeLimit;
    public int numbShows;
    public bool ForceEnd;
    public bool HasMadeFirstPurchase;
    public DateTime startDate;
}
