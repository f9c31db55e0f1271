// Stand-in for the Unity engine's WebCamTexture: one camera whose frames show Engine.CameraFrame (what is held up to it).
namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get { return "Camera"; } }
    }

    public sealed class WebCamTexture : Texture
    {
        public const int Size = 256;

        public WebCamTexture() : base(Size, Size) { }

        public static WebCamDevice[] devices { get { return new WebCamDevice[1]; } }

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        // Row 0 is the bottom row, as in the engine.
        public Color32[] GetPixels32()
        {
            Color32[] frame = new Color32[Size * Size];
            if (isPlaying && Engine.CameraFrame != null)
                Engine.CameraFrame.CopyTo(frame, 0);
            return frame;
        }
    }
}
