/*
 * Serializable match outcome: both scores, a player profile, trophy and coin changes, the track,
 * and ghost runs for five rounds, each array starting empty rather than null.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PVPResults
{
    public int playerScore;
    public int opponentScore;

    public PlayerProfile thisProfile;

    public int trophiesChange;
    public int coinsChange;

    public int uniqueTrackId;

    public GhostData[] oppData_round1 = new GhostData[0];
    public GhostData[] oppData_round2 = new GhostData[0];
    public GhostData[] oppData_round3 = new GhostData[0];
    public GhostData[] oppData_round4 = new GhostData[0];
    public GhostData[] oppData_round5 = new GhostData[0];
}
