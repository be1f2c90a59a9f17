// Stand-in for Unity's rendering, particle, audio and device-information types (Camera, Material, Sprite,
// Texture, RenderTexture, Mesh, AudioClip, ParticleSystem, Graphics, SystemInfo, GUI, GUILayout, Gizmos). A renderer and a
// device: they hold their values and draw nothing.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class Texture : Object { }

    public class RenderTexture : Texture { }

    public class Mesh : Object { }

    public class AudioClip : Object { }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            public float duration { get { return 5f; } }
        }

        public MainModule main { get { return new MainModule(); } }
    }

    public static class Graphics
    {
        public static Rendering.GraphicsTier activeTier = Rendering.GraphicsTier.Tier1;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Android phone"; } }
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 2048; } }
        public static int graphicsShaderLevel { get { return 50; } }
        public static string operatingSystem { get { return "Android OS 10 / API-29 (QP1A.190711.020)"; } }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;

        public static string TextArea(Rect position, string text) { return text; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
    }

    public static class GUILayout
    {
        public static void Label(string text, params object[] options) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsTier { Tier1 = 0, Tier2 = 1, Tier3 = 2 }
}
