// Stand-in for UnityEngine.UI (Graphic, Image, Selectable, Button, Dropdown, InputField, ...): UI components that
// hold their values; the host reads them, and its click invokes a Button's onClick.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        /// <summary>Unity's default UI material, shared by every graphic that has no material of its own.</summary>
        static readonly Material defaultGraphicMaterial = new Material();

        public Color color = Color.white;
        Material m_Material;

        public Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public readonly System.Collections.Generic.List<string> options = new System.Collections.Generic.List<string>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int m_value;

        public int value
        {
            get { return m_value; }
            set
            {
                value = Mathf.Clamp(value, 0, options.Count - 1);
                if (m_value == value) return;
                m_value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions() { options.Clear(); }
        public void AddOptions(System.Collections.Generic.List<string> newOptions) { options.AddRange(newOptions); }
        public void RefreshShownValue() { }
    }

    public class InputField : Selectable
    {
        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] string m_text = "";

        /// <summary>The field's text; a change raises onValueChanged.</summary>
        public string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value) return;
                m_text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public void OnBeginDrag(EventSystems.PointerEventData eventData) { }
        public void OnDrag(EventSystems.PointerEventData eventData) { }
        public void OnEndDrag(EventSystems.PointerEventData eventData) { }
        public void StopMovement() { }
    }

    public class GraphicRaycaster : Behaviour
    {
        /// <summary>
        /// The UI under the pointer: with no layout in the stand-in, that is the object the device's finger went down on
        /// (a drag's object) and the graphics it lies in, when they are active and under this raycaster.
        /// </summary>
        public void Raycast(EventSystems.PointerEventData eventData, System.Collections.Generic.List<EventSystems.RaycastResult> resultAppendList)
        {
            GameObject target = HostDevice.PointerTarget;
            if (target == null || !target.activeInHierarchy || !isActiveAndEnabled) return;
            var hits = new System.Collections.Generic.List<EventSystems.RaycastResult>();
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (t == target.transform || t.GetComponent<Graphic>() != null)
                    hits.Add(new EventSystems.RaycastResult { gameObject = t.gameObject });
                if (t == transform)
                {
                    resultAppendList.AddRange(hits);
                    return;
                }
            }
        }
    }

}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Whole pixels: the point rounded.</summary>
        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas)
        {
            return new Vector2(Mathf.Round(point.x), Mathf.Round(point.y));
        }
    }
}
