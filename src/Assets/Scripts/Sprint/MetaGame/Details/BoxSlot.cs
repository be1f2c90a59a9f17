using System;
using UnityEngine;

/// <summary>
/// Box state for one slot. Serializable so it can sit inside Unity-serialized fields.
/// </summary>
[System.Serializable]
public class BoxSlot
{
    public ResourceBoxesData boxData;
    
    // generic
    public bool hasBox;
    public bool isUnlocking;
    public bool readyToOpen; // open box button
    
    public bool newestBox; // for treasure box, the newest box gets dragged forward
    public BoxDisplayData boxDisplay;
    
    // unlocking
    public DateTime timeToUnlock;
}
