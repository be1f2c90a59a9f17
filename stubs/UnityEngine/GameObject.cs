// Stand-in for UnityEngine.GameObject (Unity engine core): components, active state, tags, layers and lookups.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        /// <summary>The scene the object lives in; null for a prefab asset, which stays inert.</summary>
        internal SceneData m_scene;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, EngineLoop.SceneForNewObjects) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            m_scene = scene;
            m_transform = new Transform();
            Attach(m_transform);
            scene?.roots.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return m_activeSelf && !m_destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }
        public Scene scene { get { return new Scene(m_scene); } }
        internal bool IsLive { get { return m_scene != null && !m_scene.building && !m_destroyed; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (wasActive != activeInHierarchy) EngineLoop.HierarchyActiveChanged(this, !wasActive);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            if (type == typeof(Transform)) return m_transform;
            if (type == typeof(RectTransform))
            {
                if (!(m_transform is RectTransform)) m_transform.ReplaceWith(new RectTransform());
                return m_transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (type.IsDefined(typeof(RequireComponent), true) && type.GetCustomAttributes(typeof(RequireComponent), true)
                .Cast<RequireComponent>().Any(r => r.m_Type0 == typeof(RectTransform)) && !(m_transform is RectTransform))
                m_transform.ReplaceWith(new RectTransform());
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.m_components.OfType<T>());
            foreach (Transform child in go.m_transform.m_children)
                CollectInChildren(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }
    }
}
