using UnityEngine;

public class FollowAndDriftPFXController : MonoBehaviour
{
}
