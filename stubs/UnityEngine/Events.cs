// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listeners added at run time, called by Invoke; and the
// persistent listeners that the inspector sets (UnityEditor.Events.UnityEventTools.AddPersistentListener), which are
// part of the object: Instantiate copies them, pointed at the copy, and RemoveAllListeners leaves them, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        internal List<UnityAction> m_persistent = new List<UnityAction>();
        readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }
        public void RemoveAllListeners() { m_listeners.Clear(); }
        public int GetPersistentEventCount() { return m_persistent.Count; }

        public void Invoke()
        {
            foreach (UnityAction listener in m_persistent.ToArray()) listener();
            foreach (UnityAction listener in m_listeners.ToArray()) listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        internal List<UnityAction<T0>> m_persistent = new List<UnityAction<T0>>();
        readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
        public void RemoveAllListeners() { m_listeners.Clear(); }
        public int GetPersistentEventCount() { return m_persistent.Count; }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in m_persistent.ToArray()) listener(arg0);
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
    }
}
