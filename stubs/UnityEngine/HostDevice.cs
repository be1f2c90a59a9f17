// Stand-in only (no Unity counterpart): the device that the host program plays. It feeds touches and keys to
// Input for the next frame, delivers taps and drags to buttons and pointer handlers, and reads what the screen
// shows (objects, their active state and texts) and what is saved.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class HostDevice
    {
        const int DragSteps = 4;

        /// <summary>The object the finger went down on (a drag's object), if any: what a UI raycast finds under it.</summary>
        public static GameObject PointerTarget { get; private set; }

        public static void Touch(Vector2 position, TouchPhase phase, Vector2 deltaPosition)
        {
            if (phase == TouchPhase.Began) PointerTarget = null;
            Input.s_touches.Clear();
            Input.s_touches.Add(new Touch { position = position, phase = phase, deltaPosition = deltaPosition, deltaTime = EngineLoop.FrameTime });
            Input.s_mousePosition = position;
        }

        public static void PressKey(KeyCode key) { Input.s_keysDown.Add(key); }

        internal static void EndFrame()
        {
            Input.s_touches.Clear();
            Input.s_keysDown.Clear();
        }

        public static IEnumerable<GameObject> AllObjects() { return SceneManager.AllSceneObjects(); }

        public static IEnumerable<GameObject> Roots() { return AllObjects().Where(go => go.transform.parent == null); }

        public static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        /// <summary>The object and its siblings of the same name, in their order (the roots of the scenes for a root).</summary>
        public static List<GameObject> SameNamedSiblings(GameObject go)
        {
            IEnumerable<GameObject> siblings = go.transform.parent == null ? Roots() : go.transform.parent.Cast<Transform>().Select(t => t.gameObject);
            return siblings.Where(s => s.name == go.name).ToList();
        }

        /// <summary>The texts that the object's own components show (a dropdown's: its chosen option).</summary>
        public static IEnumerable<string> Texts(GameObject go)
        {
            foreach (Component c in go.m_components)
            {
                if (!UnitySerialization.IsEngineType(c.GetType())) continue;
                MemberInfo member = c.GetType().GetMember("text").FirstOrDefault();
                object text = (member as FieldInfo)?.GetValue(c) ?? (member as PropertyInfo)?.GetValue(c);
                if (text is string s) yield return s;
                if (c is UI.Dropdown dropdown && dropdown.value >= 0 && dropdown.value < dropdown.options.Count) yield return dropdown.options[dropdown.value];
            }
        }

        public static Dictionary<string, string> SavedKeys() { return PlayerPrefs.Entries(); }

        /// <summary>A tap on the object: its Button if it has an interactable one, else its pointer handlers.</summary>
        public static void Click(GameObject target)
        {
            if (!target.activeInHierarchy) { Debug.Log("Inactive: " + PathOf(target)); return; }
            UI.Button button = target.GetComponent<UI.Button>();
            if (button != null)
            {
                if (button.interactable && button.enabled) button.onClick.Invoke();
                return;
            }
            var data = new PointerEventData { position = ScreenPosition(target) };
            data.pressPosition = data.position;
            Handler<IPointerDownHandler>(target)?.OnPointerDown(data);
            Handler<IPointerUpHandler>(target)?.OnPointerUp(data);
            Handler<IPointerClickHandler>(target)?.OnPointerClick(data);
        }

        /// <summary>The player types into a text field: selects it, replaces its text and ends the edit (the keyboard's done).</summary>
        public static void Type(GameObject target, string text)
        {
            if (!target.activeInHierarchy) { Debug.Log("Inactive: " + PathOf(target)); return; }
            TMPro.TMP_InputField field = target.GetComponent<TMPro.TMP_InputField>();
            if (field == null)
            {
                target.GetComponent<UI.InputField>().text = text;
                return;
            }
            field.onSelect.Invoke(field.text);
            field.text = text;
            field.onEndEdit.Invoke(field.text);
        }

        /// <summary>The player opens the dropdown and taps its option at this index.</summary>
        public static void Pick(GameObject target, int index)
        {
            if (!target.activeInHierarchy) { Debug.Log("Inactive: " + PathOf(target)); return; }
            target.GetComponent<UI.Dropdown>().value = index;
        }

        /// <summary>A drag from the object over a few frames: touches for Input, and the pointer and drag events.</summary>
        public static void Drag(GameObject target, Vector2 delta)
        {
            EventSystem.s_hostDeliversEvents = true;
            try { DragEvents(target, delta); }
            finally { EventSystem.s_hostDeliversEvents = false; }
        }

        static void DragEvents(GameObject target, Vector2 delta)
        {
            Vector2 start = ScreenPosition(target), step = delta / DragSteps;
            var data = new PointerEventData { position = start, pressPosition = start };
            Touch(start, TouchPhase.Began, Vector2.zero);
            PointerTarget = target;
            Handler<IPointerDownHandler>(target)?.OnPointerDown(data);
            Handler<IBeginDragHandler>(target)?.OnBeginDrag(data);
            EngineLoop.RunFrame();
            for (int i = 1; i <= DragSteps; i++)
            {
                data.position = start + step * i;
                data.delta = step;
                Touch(data.position, TouchPhase.Moved, step);
                Handler<IDragHandler>(target)?.OnDrag(data);
                EngineLoop.RunFrame();
            }
            data.delta = Vector2.zero;
            Touch(data.position, TouchPhase.Ended, Vector2.zero);
            Handler<IEndDragHandler>(target)?.OnEndDrag(data);
            Handler<IPointerUpHandler>(target)?.OnPointerUp(data);
            EngineLoop.RunFrame();
        }

        /// <summary>Two fingers on the screen, around its centre, moving from one gap to another over a few frames
        /// (a pinch when the gap closes, a spread when it opens), then lifted.</summary>
        public static void Pinch(float fromGap, float toGap)
        {
            EventSystem.s_hostDeliversEvents = true;
            try
            {
                Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
                for (int i = 0; i <= DragSteps + 1; i++)
                {
                    float gap = Mathf.Lerp(fromGap, toGap, Mathf.Clamp01(i / (float)DragSteps));
                    TouchPhase phase = i == 0 ? TouchPhase.Began : i > DragSteps ? TouchPhase.Ended : TouchPhase.Moved;
                    Input.s_touches.Clear();
                    Input.s_touches.Add(new Touch { fingerId = 0, position = centre - new Vector2(0f, gap / 2f), phase = phase, deltaTime = EngineLoop.FrameTime });
                    Input.s_touches.Add(new Touch { fingerId = 1, position = centre + new Vector2(0f, gap / 2f), phase = phase, deltaTime = EngineLoop.FrameTime });
                    EngineLoop.RunFrame();
                }
            }
            finally { EventSystem.s_hostDeliversEvents = false; }
        }

        /// <summary>A touch held still at the screen position for the given seconds, then slid by delta over half a
        /// second and lifted: the press and hold that picks up what is under the finger and moves it. The scene's event
        /// system delivers its pointer events.</summary>
        public static void Hold(Vector2 position, float seconds, Vector2 delta)
        {
            Touch(position, TouchPhase.Began, Vector2.zero);
            EngineLoop.RunFrame();
            for (float held = EngineLoop.FrameTime; held < seconds; held += EngineLoop.FrameTime)
            {
                Touch(position, TouchPhase.Stationary, Vector2.zero);
                EngineLoop.RunFrame();
            }
            int steps = delta == Vector2.zero ? 0 : Mathf.RoundToInt(0.5f / EngineLoop.FrameTime);
            for (int i = 1; i <= steps; i++)
            {
                Touch(position + delta * i / steps, TouchPhase.Moved, delta / steps);
                EngineLoop.RunFrame();
            }
            Touch(position + delta, TouchPhase.Ended, Vector2.zero);
            EngineLoop.RunFrame();
        }

        static Vector2 ScreenPosition(GameObject target) { return new Vector2(Screen.width / 2f, Screen.height / 2f); }

        static T Handler<T>(GameObject target) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T handler = t.gameObject.m_components.OfType<T>().FirstOrDefault(h => !(h is Behaviour b) || b.isActiveAndEnabled);
                if (handler != null) return handler;
            }
            return null;
        }
    }
}
