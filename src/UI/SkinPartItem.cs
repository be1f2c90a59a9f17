using UnityEngine;

namespace InventorySystem
{
    /// <summary>
    /// A skin part as an item: the skin (Skins data ID) it builds and the picture the reward and store screens show.
    /// </summary>
    public class SkinPartItem : ScriptableObject
    {
        public string skinID;
        public Sprite skinPartSprite;
    }
}
