// Stand-in only (no Unity counterpart): what Unity's serialization gives a scene or prefab. Unity loads a scene or
// prefab with every serialized field set; here the fields that are still null are filled by the rules
// below (FillScene, FillAsset, FillInstance), and Instantiate copies an object's serialized fields, re-pointing the references
// that point inside the copied hierarchy.
#pragma warning disable SYSLIB0050 // FieldAttributes.NotSerialized: how Unity reads [NonSerialized]
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class UnitySerialization
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly, const or [NonSerialized].</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (s_fields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        list.Add(f);
            fields = list.ToArray();
            s_fields[type] = fields;
            return fields;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsGenericType || t.IsArray) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }
    }

    internal static class SceneReferences
    {
        const int MaxDepth = 7;

        sealed class Context
        {
            internal SceneData scene;
            internal GameObject prefabRoot;
            internal GameObject instanceRoot;
            internal readonly Queue<Item> pending = new Queue<Item>();
        }

        struct Item
        {
            internal object target;
            internal GameObject owner;
            internal bool asset;
            internal int depth;
        }

        internal static void FillScene(SceneData scene)
        {
            var ctx = new Context { scene = scene };
            foreach (GameObject go in scene.AllObjects().ToArray()) QueueComponents(ctx, go);
            Run(ctx);
        }

        internal static void FillAsset(ScriptableObject asset, int depth = 0)
        {
            var ctx = new Context();
            ctx.pending.Enqueue(new Item { target = asset, asset = true, depth = depth });
            Run(ctx);
        }

        /// <summary>
        /// A copy of a prefab: its references to scripts that the prefab does not hold are filled now, from the copy
        /// and the loaded scenes, as a scene object's are.
        /// </summary>
        internal static void FillInstance(GameObject root)
        {
            var ctx = new Context { instanceRoot = root };
            foreach (GameObject go in Descendants(root).ToArray()) QueueComponents(ctx, go);
            Run(ctx);
        }

        internal static GameObject NewPrefab(string name, Type[] components, int depth)
        {
            var go = new GameObject(name, (SceneData)null);
            foreach (Type component in components) go.AddComponent(component);
            var ctx = new Context { prefabRoot = go };
            QueueComponents(ctx, go, depth);
            Run(ctx);
            return go;
        }

        static void QueueComponents(Context ctx, GameObject go, int depth = 0)
        {
            foreach (Component c in go.m_components)
                if (!UnitySerialization.IsEngineType(c.GetType()))
                    ctx.pending.Enqueue(new Item { target = c, owner = go, depth = depth });
        }

        static void Run(Context ctx)
        {
            while (ctx.pending.Count > 0)
            {
                Item item = ctx.pending.Dequeue();
                foreach (FieldInfo f in UnitySerialization.Fields(item.target.GetType()))
                {
                    object value = f.GetValue(item.target);
                    if (value == null || (value is IList empty && empty.Count == 0 && AssetsOfType(ElementType(f.FieldType)).Count > 0))
                    {
                        value = Make(ctx, f.FieldType, f.Name, item);
                        if (value != null) f.SetValue(item.target, value);
                    }
                    else if (!f.FieldType.IsValueType && !(value is Object) && !(value is string) && !(value is IEnumerable) && item.depth < MaxDepth)
                    {
                        ctx.pending.Enqueue(new Item { target = value, owner = item.owner, asset = item.asset, depth = item.depth + 1 });
                    }
                    else if (item.asset && value is IList elements && item.depth < MaxDepth)
                    {
                        // A data asset's list of [Serializable] entries (read from its file): each entry is filled too.
                        foreach (object element in elements)
                            if (element != null && !element.GetType().IsValueType && !(element is Object) && !(element is string) && !(element is IEnumerable))
                                ctx.pending.Enqueue(new Item { target = element, owner = item.owner, asset = true, depth = item.depth + 1 });
                    }
                }
            }
        }

        static object Make(Context ctx, Type type, string fieldName, Item from)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray)
            {
                // A list of data assets that a folder of them ships for (Resources/<TypeName>/), as an inspector
                // list holds them; any other list starts empty.
                List<Object> assets = AssetsOfType(type.GetElementType());
                Array array = Array.CreateInstance(type.GetElementType(), assets.Count);
                for (int i = 0; i < assets.Count; i++) array.SetValue(assets[i], i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                if (type.IsGenericType)
                    foreach (Object asset in AssetsOfType(type.GetGenericArguments()[0])) list.Add(asset);
                return list;
            }
            if (type.IsValueType) return null;
            if (type == typeof(AnimationCurve)) return AnimationCurve.Linear(0f, 0f, 1f, 1f);
            bool prefab = from.asset || fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (type == typeof(GameObject))
            {
                if (prefab) return from.depth < MaxDepth ? NewPrefab(fieldName, new Type[0], from.depth + 1) : null;
                return from.owner != null ? NewChild(from.owner, fieldName) : null;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                if (prefab) return from.depth < MaxDepth ? NewPrefab(fieldName, new[] { type }, from.depth + 1).GetComponent(type) : null;
                if (from.owner == null) return null;
                if (!UnitySerialization.IsEngineType(type))
                {
                    Component existing = Find(ctx, type);
                    // A prefab cannot point outside itself: what it does not hold is filled when it is instantiated.
                    if (existing != null || ctx.prefabRoot != null) return existing;
                }
                GameObject child = NewChild(from.owner, fieldName);
                Component added = child.AddComponent(type);
                QueueComponents(ctx, child, from.depth);
                return added;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                Object loaded = Resources.Load(type.Name, type);
                if (loaded != null || from.depth >= MaxDepth) return loaded;
                var blank = ScriptableObject.CreateInstance(type);
                FillAsset(blank, from.depth + 1);
                return blank;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // An art asset (sprite, texture, material, mesh, clip...): a blank placeholder.
                return type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null ? null : Activator.CreateInstance(type);
            }
            if (UnitySerialization.IsSerializable(type) && from.depth < MaxDepth && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object instance = Activator.CreateInstance(type, true);
                ctx.pending.Enqueue(new Item { target = instance, owner = from.owner, asset = from.asset, depth = from.depth + 1 });
                return instance;
            }
            return null;
        }

        static Type ElementType(Type listType)
        {
            return listType.IsArray ? listType.GetElementType() : listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
        }

        static readonly Dictionary<Type, string[]> s_assetFiles = new Dictionary<Type, string[]>();

        static List<Object> AssetsOfType(Type type)
        {
            string[] files;
            if (!s_assetFiles.TryGetValue(type, out files))
            {
                string folder = Path.Combine(Resources.Folder, type.Name);
                files = typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && Directory.Exists(folder)
                    ? Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(f => f, StringComparer.Ordinal).ToArray()
                    : new string[0];
                s_assetFiles[type] = files;
            }
            return files.Select(file => Resources.Load(type.Name + "/" + file, type)).ToList();
        }

        static GameObject NewChild(GameObject owner, string name)
        {
            var child = new GameObject(name, owner.m_scene);
            // As in Unity, the children of a UI object (one with a RectTransform) are UI objects too.
            if (owner.transform is RectTransform) child.AddComponent(typeof(RectTransform));
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        static Component Find(Context ctx, Type type)
        {
            IEnumerable<GameObject> objects = ctx.prefabRoot != null ? Descendants(ctx.prefabRoot)
                : ctx.instanceRoot != null ? Descendants(ctx.instanceRoot).Concat(SceneManager.AllSceneObjects())
                : ctx.scene.AllObjects().Concat(SceneManager.AllSceneObjects());
            // Of exactly that type: a field of a base class (a SprintUIScreen panel) is not given a subclass's object.
            foreach (GameObject go in objects.ToArray())
            {
                Component c = go.m_components.FirstOrDefault(x => x.GetType() == type);
                if (c != null) return c;
            }
            return null;
        }

        static IEnumerable<GameObject> Descendants(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.m_transform.m_children)
                foreach (GameObject go in Descendants(child.gameObject)) yield return go;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original is ScriptableObject ? ScriptableObject.CreateInstance(original.GetType()) : original.ShallowCopy();
                if (original is ScriptableObject) CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).m_enabled = b.m_enabled;
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            if (source.m_scene == null) SceneReferences.FillInstance(clone);
            if (parent != null)
            {
                clone.transform.SetParent(parent, worldPositionStays);
            }
            else
            {
                SceneData scene = EngineLoop.SceneForNewObjects;
                SetScene(clone.transform, scene);
                scene.roots.Add(clone);
            }
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (parent == null) EngineLoop.ActivateTree(clone);
            return map[original];
        }

        static void SetScene(Transform t, SceneData scene)
        {
            t.gameObject.m_scene = scene;
            foreach (Transform child in t.m_children) SetScene(child, scene);
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, (SceneData)null) { tag = source.tag, layer = source.layer };
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            foreach (Component c in source.m_components)
            {
                if (c is Transform t)
                {
                    if (t is RectTransform) go.m_transform.ReplaceWith(new RectTransform());
                    go.m_transform.localPosition = t.localPosition;
                    go.m_transform.localRotation = t.localRotation;
                    go.m_transform.localScale = t.localScale;
                    map[t] = go.m_transform;
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.m_transform.m_children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(childCopy.m_transform);
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in UnitySerialization.Fields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is Events.UnityEventBase unityEvent)
                return unityEvent.CopyPersistent(o => { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; });
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            Type type = value.GetType();
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
