using UnityEngine;

public class EventsManager : MonoBehaviour
{
}
