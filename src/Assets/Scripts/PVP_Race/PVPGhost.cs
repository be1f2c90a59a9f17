/*
 * Serializable ghost set for one track and sprint: a player profile plus recorded runs for rounds
 * one to five, each array starting empty rather than null.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PVPGhost
{
    public int uniqueTrackId;
    public int sprintID;

    public PlayerProfile thisProfile;

    public GhostData[] oppData_round1 = new GhostData[0];
    public GhostData[] oppData_round2 = new GhostData[0];
    public GhostData[] oppData_round3 = new GhostData[0];
    public GhostData[] oppData_round4 = new GhostData[0];
    public GhostData[] oppData_round5 = new GhostData[0];
}
