/*
 * Serializable challenge data: a player profile and a ghost run.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SocialChallengeReceive
{
    public PlayerProfile playerProf;

    public GhostData ghostData;
}
