// Stand-in for Unity's Standard Assets image effects: a renderer post-process that draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }
}
