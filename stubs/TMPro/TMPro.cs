// Stand-in for TextMesh Pro (TMPro): text components that hold their text.
using UnityEngine;


namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    [RequireComponent(typeof(RectTransform))]
    public class TMP_InputField : Behaviour
    {
        public string text = "";
    }
}
