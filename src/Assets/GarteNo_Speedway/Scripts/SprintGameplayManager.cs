using UnityEngine;

public class SprintGameplayManager : MonoBehaviour
{
}
