using UnityEngine;

namespace InventorySystem
{
    public class SkinPartItem : ScriptableObject
    {
    }
}
