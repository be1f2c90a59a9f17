// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listeners added at run time, called by Invoke. A
// listener that a scene builder adds is a persistent listener (one set in the editor): Instantiate copies it,
// pointed at the copy when its target is in the copied hierarchy.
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
        readonly List<UnityAction> m_listeners = new List<UnityAction>();
        List<UnityAction> m_persistent = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_listeners.Add(call);
            if (Building) m_persistent.Add(call);
        }

        internal override UnityEventBase CopyPersistent(Func<Object, Object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            copy.m_persistent = Remap(m_persistent, remap);
            copy.m_listeners.AddRange(copy.m_persistent);
            return copy;
        }

        public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }
        public void RemoveAllListeners() { m_listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction listener in m_listeners.ToArray()) listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
        List<UnityAction<T0>> m_persistent = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_listeners.Add(call);
            if (Building) m_persistent.Add(call);
        }

        internal override UnityEventBase CopyPersistent(Func<Object, Object> remap)
        {
            var copy = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
            copy.m_persistent = Remap(m_persistent, remap);
            copy.m_listeners.AddRange(copy.m_persistent);
            return copy;
        }

        public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
        public void RemoveAllListeners() { m_listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in m_listeners.ToArray()) listener(arg0);
        }
    }
}
