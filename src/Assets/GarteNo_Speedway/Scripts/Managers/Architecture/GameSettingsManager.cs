using UnityEngine;

public class GameSettingsManager : MonoBehaviour
{
}
