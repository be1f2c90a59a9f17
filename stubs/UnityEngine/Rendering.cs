// Stand-in for Unity's rendering, particle, audio and device-information types (Camera, Material, Sprite,
// Texture, RenderTexture, Mesh, AudioClip, ParticleSystem, Graphics, SystemInfo, GUI, GUILayout, Gizmos). A renderer and a
// device: they hold their values and draw nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        public void Render() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class Texture : Object { }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public enum TextureFormat { RGB24 = 3 }

    public class RenderTexture : Texture
    {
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
