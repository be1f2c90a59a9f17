using UnityEngine;

public class CharacterRagdoll : MonoBehaviour
{
}
