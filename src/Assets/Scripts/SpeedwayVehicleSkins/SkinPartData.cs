using InventorySystem;
using UnityEngine;

/// <summary>
/// Every skin part item of the game, one for each skin that is built from parts.
/// </summary>
public class SkinPartData : ScriptableObject
{
    public SkinPartItem[] allPartItems;
}
