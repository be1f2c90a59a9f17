using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>The scenes of the build, as the Unity player has them: each builder creates the scene's root objects
/// with their components (and sets the inspector values and lists that a Unity scene holds and no code fills);
/// the engine stand-in fills their serialized references.</summary>
public static partial class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene(0, "Loading", BuildLoading);
        EngineLoop.RegisterScene(1, "MetaMap", BuildMetaMap);
        EngineLoop.RegisterScene(2, "Race", BuildRace);
    }

    static void Roots(params Type[] components)
    {
        foreach (Type type in components) new GameObject(type.Name).AddComponent(type);
    }

    /// <summary>An inspector value of a serialized private field.</summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>An inspector value of a serialized private field, as set.</summary>
    static object Get(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    /// <summary>An object reference left empty (None) in the inspector: a reference that compares equal to null.</summary>
    static T None<T>() where T : Object
    {
        Object missing;
        if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
        {
            missing = ScriptableObject.CreateInstance(typeof(T));
            Object.DestroyImmediate(missing);
        }
        else
        {
            var go = new GameObject("None");
            missing = go.AddComponent(typeof(T));
            Object.DestroyImmediate(go);
        }
        return (T)missing;
    }
}
