using UnityEngine;

public class SprintPlayerProfile : MonoBehaviour
{
}
