// Stand-in for Unity's rendering, particle, audio and device-information types (Camera, Material, Sprite,
// Texture, RenderTexture, Mesh, AudioClip, ParticleSystem, Graphics, SystemInfo, GUI, GUILayout, Gizmos). A renderer and a
// device: they hold their values and draw nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A perspective camera: the screen and world conversions are computed for real; it draws nothing.</summary>
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public float fieldOfView = 60f;
        public float depth;

        public static Camera main
        {
            get { return (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).CompareTag("MainCamera")); }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public void Render() { }

        float HalfHeightAt(float distance) { return distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float halfHeight = HalfHeightAt(local.z), halfWidth = halfHeight * aspect;
            return new Vector3((local.x / halfWidth + 1f) * 0.5f * Screen.width, (local.y / halfHeight + 1f) * 0.5f * Screen.height, local.z);
        }

        /// <summary>The world point at the screen position, position.z units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z), halfWidth = halfHeight * aspect;
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth, (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
            return transform.TransformPoint(local);
        }

        /// <summary>The ray from the camera through the screen position.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 through = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, through - transform.position);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        readonly System.Collections.Generic.Dictionary<string, float> m_floats = new System.Collections.Generic.Dictionary<string, float>();

        public Material() { }

        /// <summary>A copy of the source material (its colour, texture and values), as Unity's new Material(source).</summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            foreach (var pair in source.m_floats) m_floats[pair.Key] = pair.Value;
        }

        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public float GetFloat(string name) { float value; return m_floats.TryGetValue(name, out value) ? value : 0f; }
    }

    public class Sprite : Object { }

    public class Texture : Object { }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public enum TextureFormat { RGB24 = 3 }

    public class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

        public int width { get; set; }
        public int height { get; set; }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(); }

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    /// <summary>Holds its size; what it reads from the screen is blank, and it encodes as a grey PNG of that size.</summary>
    public class Texture2D : Texture
    {
        readonly int m_width, m_height;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_width = width;
            m_height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new System.IO.MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
                for (int y = 0; y < m_height; y++)
                {
                    zlib.WriteByte(0);
                    zlib.Write(System.Linq.Enumerable.Repeat((byte)128, m_width * 3).ToArray(), 0, m_width * 3);
                }
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", BigEndian(m_width).Concat(BigEndian(m_height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int value) { return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }; }

        static void Chunk(System.IO.Stream png, string type, byte[] data)
        {
            byte[] typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(data.Length), 0, 4);
            png.Write(typed, 0, typed.Length);
            png.Write(BigEndian((int)~crc), 0, 4);
        }
    }

    public class Mesh : Object { }

    /// <summary>Combines static meshes for rendering: the renderer stand-in draws nothing, so there is nothing to do.</summary>
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }

    public class AudioClip : Object { }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            public float duration { get { return 5f; } }
        }

        public MainModule main { get { return new MainModule(); } }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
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
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).Replace("-", "").ToLowerInvariant();
            }
        }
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

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public struct AnimatorStateInfo
    {
        public float length { get { return 1f; } }
    }

    /// <summary>Holds the parameters and the state crossfaded to; plays no animation.</summary>
    public class Animator : Behaviour
    {
        readonly System.Collections.Generic.Dictionary<string, object> m_parameters = new System.Collections.Generic.Dictionary<string, object>();
        public string currentState { get; private set; }

        public void SetFloat(string name, float value) { m_parameters[name] = value; }
        public void SetInteger(string name, int value) { m_parameters[name] = value; }
        public void SetTrigger(string name) { m_parameters[name] = true; }
        public float GetFloat(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }
        public int GetInteger(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is int i ? i : 0; }
        public bool GetBool(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is bool b && b; }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { currentState = stateName; }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { currentState = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public class TextAsset : Object { }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public sealed class SelectionBaseAttribute : Attribute { }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}

namespace UnityEngine.UIElements
{
    public class VisualElement { }
}
