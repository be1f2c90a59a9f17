using UnityEngine;

public class JuicySpeed : MonoBehaviour
{
}
