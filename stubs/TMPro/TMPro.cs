// Stand-in for TextMesh Pro (TMPro): text components that hold their text, and the text field that the player types into.
using UnityEngine;


namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>A text field: its text is shown by its text component; the player's select and end of edit raise its events.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        [System.Serializable]
        public class SelectionEvent : UnityEngine.Events.UnityEvent<string> { }

        [System.Serializable]
        public class SubmitEvent : UnityEngine.Events.UnityEvent<string> { }

        public TMP_Text textComponent;
        public SelectionEvent onSelect = new SelectionEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        [SerializeField] string m_text = "";

        public string text
        {
            get { return m_text; }
            set
            {
                m_text = value;
                if (textComponent != null) textComponent.text = value;
            }
        }
    }
}
