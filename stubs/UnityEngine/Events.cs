// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listeners added at run time, called by Invoke; and the
// persistent listeners that the inspector sets, which are part of the object: Instantiate copies them, pointed at the
// copy, and RemoveAllListeners leaves them, as in Unity. A scene builder sets them with
// UnityEditor.Events.UnityEventTools.AddPersistentListener, or with AddListener while the scene is being built.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>A copy holding the persistent listeners, re-pointed by the copy's map of objects.</summary>
        internal abstract UnityEventBase CopyPersistent(Func<Object, Object> remap);

        internal static bool Building { get { return SceneManagement.SceneManager.s_building != null; } }

        internal static List<T> Remap<T>(List<T> listeners, Func<Object, Object> remap) where T : Delegate
        {
            var copy = new List<T>();
            foreach (T call in listeners)
                copy.Add(call.Target is Object target && remap(target) != (object)target
                    ? (T)Delegate.CreateDelegate(typeof(T), remap(target), call.Method) : call);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        internal List<UnityAction> m_persistent = new List<UnityAction>();
        readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { (Building ? m_persistent : m_listeners).Add(call); }
        public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }
        public void RemoveAllListeners() { m_listeners.Clear(); }
        public int GetPersistentEventCount() { return m_persistent.Count; }

        internal override UnityEventBase CopyPersistent(Func<Object, Object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            copy.m_persistent = Remap(m_persistent, remap);
            return copy;
        }

        public void Invoke()
        {
            foreach (UnityAction listener in m_persistent.ToArray()) listener();
            foreach (UnityAction listener in m_listeners.ToArray()) listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        internal List<UnityAction<T0>> m_persistent = new List<UnityAction<T0>>();
        internal List<UnityAction> m_persistentVoid = new List<UnityAction>();
        readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { (Building ? m_persistent : m_listeners).Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
        public void RemoveAllListeners() { m_listeners.Clear(); }
        public int GetPersistentEventCount() { return m_persistent.Count + m_persistentVoid.Count; }

        internal override UnityEventBase CopyPersistent(Func<Object, Object> remap)
        {
            var copy = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
            copy.m_persistent = Remap(m_persistent, remap);
            copy.m_persistentVoid = Remap(m_persistentVoid, remap);
            return copy;
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in m_persistent.ToArray()) listener(arg0);
            foreach (UnityAction listener in m_persistentVoid.ToArray()) listener();
            foreach (UnityAction<T0> listener in m_listeners.ToArray()) listener(arg0);
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>Stand-in for the editor's UnityEventTools: what a scene builder uses to wire an event in the
    /// inspector (a persistent listener).</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.m_persistent.Add(call); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { unityEvent.m_persistent.Add(call); }
        /// <summary>A method with no parameter, called by an event with an argument (which it does not take).</summary>
        public static void AddVoidPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction call) { unityEvent.m_persistentVoid.Add(call); }
    }
}
