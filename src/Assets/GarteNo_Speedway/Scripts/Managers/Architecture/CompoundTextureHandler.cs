using UnityEngine;

public class CompoundTextureHandler : MonoBehaviour
{
}
