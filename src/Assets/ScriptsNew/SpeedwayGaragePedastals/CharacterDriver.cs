using UnityEngine;

public class CharacterDriver : MonoBehaviour
{
}
