using UnityEngine;

public class ScreenCurrencyText : MonoBehaviour
{
}
