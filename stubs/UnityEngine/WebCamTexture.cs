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

        // Row 0 is the bottom row, as in the engine. A code held up to a camera is never still, and
        // a reader that misses a still code (ZXing misses some upright ones) finds it turned: each
        // frame shows it a quarter turn further.
        public Color32[] GetPixels32()
        {
            Color32[] frame = new Color32[Size * Size];
            int turns = Engine.frameCount % 4;
            if (isPlaying && Engine.CameraFrame != null)
                for (int y = 0; y < Size; y++)
                    for (int x = 0; x < Size; x++)
                    {
                        int sx = x, sy = y;
                        for (int turn = 0; turn < turns; turn++)
                        {
                            int s = sx;
                            sx = Size - 1 - sy;
                            sy = s;
                        }
                        frame[y * Size + x] = Engine.CameraFrame[sy * Size + sx];
                    }
            return frame;
        }
    }
}
