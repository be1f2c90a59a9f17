// Stand-in only (no Unity counterpart): the Unity player's frame loop. It advances Time, runs scene loads,
// sends the lifecycle messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy,
// OnApplicationFocus/Pause/Quit) by reflection as Unity does, runs coroutines and destroys objects at the end of the frame.
// The host drives it; it reads no wall clock, so runs repeat exactly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>The length of one simulated frame, in seconds.</summary>
        public static float FrameTime = 1f / 30f;

        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<AsyncOperation> s_pendingOperations = new List<AsyncOperation>();
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> s_mainThreadActions = new System.Collections.Concurrent.ConcurrentQueue<Action>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        /// <summary>Registers a scene of the build: its index, name and the builder that creates its root objects.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build) { SceneManager.Register(buildIndex, name, build); }

        /// <summary>A prefab asset, as a scene builder's inspector holds one: in no scene and inert, its serialized
        /// references filled as a prefab's are; the builder may then set its inspector values.</summary>
        public static GameObject NewPrefab(string name, params Type[] components) { return SceneReferences.NewPrefab(name, components, 0); }

        internal static SceneData SceneForNewObjects { get { return SceneManager.s_building ?? SceneManager.ActiveOrDefault; } }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Runs frames until the given number of seconds of unscaled time has passed.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.s_unscaledTime + seconds - FrameTime * 0.5f;
            while (Time.s_unscaledTime < end) RunFrame();
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.s_unscaledDeltaTime = FrameTime;
            Time.s_unscaledTime += FrameTime;
            Time.s_deltaTime = FrameTime * Time.timeScale;
            Time.s_time += Time.s_deltaTime;

            foreach (AsyncOperation op in s_pendingOperations.ToArray())
            {
                s_pendingOperations.Remove(op);
                op.Complete();
            }

            for (int count = s_mainThreadActions.Count; count > 0 && s_mainThreadActions.TryDequeue(out Action action); count--)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }

            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Time.s_inFixedUpdate = true;
                try
                {
                    SendToRunning("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                finally { Time.s_inFixedUpdate = false; }
            }

            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_started && mb.m_enableSent && !mb.m_destroyed)
                {
                    mb.m_started = true;
                    Send(mb, "Start");
                }
            }
            SendToRunning("Update");
            ResumeCoroutines(false);
            SendToRunning("LateUpdate");
            ResumeCoroutines(true);
            HostDevice.EndFrame();

            foreach (KeyValuePair<Object, float> pending in s_destroyQueue.ToArray())
            {
                if (pending.Value > Time.s_time) continue;
                s_destroyQueue.Remove(pending);
                DestroyNow(pending.Key);
            }
        }

        /// <summary>Runs an action on the main thread at the start of the next frame (for the Firebase task continuations).</summary>
        internal static void RunOnMainThread(Action action) { s_mainThreadActions.Enqueue(action); }

        /// <summary>Stand-in only: the player process ends - every object of every scene, DontDestroyOnLoad included,
        /// is destroyed and nothing is left running, so the next load starts as a fresh launch.</summary>
        public static void Shutdown()
        {
            s_pendingOperations.Clear();
            while (s_mainThreadActions.TryDequeue(out Action _)) { }
            s_destroyQueue.Clear();
            SceneManager.UnloadAll();
            s_coroutines.Clear();
            s_behaviours.Clear();
        }

        /// <summary>The player quits: OnApplicationQuit goes to every awake script.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed) Send(mb, "OnApplicationQuit");
        }

        /// <summary>The player leaves the app (false) or comes back to it (true): OnApplicationFocus and
        /// OnApplicationPause go to every awake script, in the order an Android player sends them.</summary>
        public static void Focus(bool hasFocus)
        {
            foreach (string message in hasFocus ? new[] { "OnApplicationPause", "OnApplicationFocus" } : new[] { "OnApplicationFocus", "OnApplicationPause" })
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                    if (!mb.m_destroyed) Send(mb, message, message == "OnApplicationFocus" ? hasFocus : !hasFocus);
        }

        static void SendToRunning(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_started && mb.m_enableSent && !mb.m_destroyed) Send(mb, message);
        }

        static MethodInfo FindMethod(Type type, string message)
        {
            string key = type.FullName + ":" + message;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls a message method if the script has one; an exception is logged, as Unity does.</summary>
        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            MethodInfo method = FindMethod(mb.GetType(), message);
            if (method == null) return;
            try
            {
                object result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.IsLive && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                s_behaviours.Add(mb);
                Send(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_enableSent && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_enableSent = true;
                Send(mb, "OnEnable");
            }
        }

        /// <summary>Awake and OnEnable for the scripts of a hierarchy that has become active in a scene.</summary>
        internal static void ActivateTree(GameObject go)
        {
            if (!go.IsLive || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed) Wake(mb);
            foreach (Transform child in go.m_transform.m_children.ToArray())
                ActivateTree(child.gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopCoroutines(mb, co => true);
                if (!mb.m_enableSent) continue;
                mb.m_enableSent = false;
                Send(mb, "OnDisable");
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (!go.IsLive) return;
            if (nowActive) ActivateTree(go);
            else DeactivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.m_awoken || !mb.gameObject.IsLive || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_enabled && !mb.m_enableSent)
            {
                mb.m_enableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.m_enabled && mb.m_enableSent)
            {
                mb.m_enableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.s_time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.IsLive && go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                if (go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
                else go.m_scene?.roots.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.m_enableSent)
                {
                    mb.m_enableSent = false;
                    Send(mb, "OnDisable");
                }
                DestroyComponent(c);
                c.m_gameObject.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.m_transform.m_children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray())
                DestroyComponent(c);
            go.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                if (mb.m_awoken) Send(mb, "OnDestroy");
                s_behaviours.Remove(mb);
            }
            c.m_destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_owner = owner, m_root = routine };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in s_coroutines.Where(c => c.m_owner == (object)owner && match(c)).ToArray())
                Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
        }

        /// <summary>Runs a coroutine up to its next wait. A nested IEnumerator (a CustomYieldInstruction too) runs inside it.</summary>
        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                IEnumerator current = co.m_stack.Peek();
                bool moved;
                try
                {
                    moved = current.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    continue;
                }
                object yielded = current.Current;
                if (yielded is IEnumerator nested)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_waitingOn = yielded;
                co.m_resumeFrame = Time.frameCount + 1;
                if (yielded is WaitForSeconds wait) co.m_resumeTime = Time.s_time + wait.m_Seconds;
                return;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && ReadyToResume(co, endOfFrame)) Step(co);
        }

        static bool ReadyToResume(Coroutine co, bool endOfFrame)
        {
            object waitingOn = co.m_waitingOn;
            if (waitingOn is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount < co.m_resumeFrame) return false;
            if (waitingOn is WaitForSeconds) return Time.s_time >= co.m_resumeTime;
            if (waitingOn is Coroutine inner) return inner.m_done;
            if (waitingOn is AsyncOperation op) return op.isDone;
            return true;
        }
    }
}
