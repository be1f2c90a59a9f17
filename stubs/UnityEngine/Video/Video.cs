// Stand-in for UnityEngine.Video (VideoPlayer, VideoClip): a renderer that holds its values and plays nothing.
// Prepare makes the player prepared at once; Play makes it playing (the clip never ends).
namespace UnityEngine.Video
{
    public enum VideoRenderMode { APIOnly }

    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip { get; set; }
        public bool playOnAwake { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public float targetCameraAlpha { get; set; }
        public bool isLooping { get; set; }
        public double time { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }

        public void Prepare()
        {
            isPrepared = true;
            if (texture == null) texture = new RenderTexture();
        }

        public void Play()
        {
            Prepare();
            isPlaying = true;
        }
    }
}
