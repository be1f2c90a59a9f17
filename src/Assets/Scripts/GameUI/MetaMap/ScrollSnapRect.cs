using UnityEngine;

public class ScrollSnapRect : MonoBehaviour
{
}
