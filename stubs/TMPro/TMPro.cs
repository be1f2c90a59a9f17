// Stand-in for TextMesh Pro (TMPro): text components that hold their text.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(RectTransform))]
    public class TMP_InputField : Behaviour
    {
        public string text = "";
    }
}
