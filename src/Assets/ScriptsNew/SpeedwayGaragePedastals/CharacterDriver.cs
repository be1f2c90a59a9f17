using UnityEngine;

///<summary>
///The stick driver sitting in a vehicle, dressed in the driver suit of the vehicle's skin.
///</summary>
public class CharacterDriver : MonoBehaviour
{
    public SkinnedMeshRenderer driverRenderer;

    public void Paint(Material driverSkin)
    {
        driverRenderer.sharedMaterial = driverSkin;
    }
}
