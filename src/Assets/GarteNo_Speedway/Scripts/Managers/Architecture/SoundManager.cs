using UnityEngine;

public class SoundManager : MonoBehaviour
{
}
