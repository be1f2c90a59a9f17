/*
 * Holds what is shown for one skin part: the item, a count, skin data and a first-part flag.
 */
using System;
using Firebase.Analytics;
using InventorySystem;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SkinPartDisplayData
{
    public SkinPartItem itemRef;
    public int currentNumber;

    [System.NonSerialized]
    public ResourceSkinsData skinData;

    public bool justReceivedFirstPart;
}
