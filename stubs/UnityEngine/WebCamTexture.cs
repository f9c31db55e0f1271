// Stand-in for the Unity engine's WebCamTexture: one camera whose frame shows Engine.CameraQRCode, its UTF-8 bytes in the red channel of the first pixels.
using System.Text;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get { return "Camera"; } }
    }

    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture() : base(64, 64) { }

        public static WebCamDevice[] devices { get { return new WebCamDevice[1]; } }

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        public Color32[] GetPixels32()
        {
            var frame = new Color32[width * height];
            byte[] code = Encoding.UTF8.GetBytes(isPlaying ? Engine.CameraQRCode ?? "" : "");
            for (int i = 0; i < code.Length && i < frame.Length; i++)
                frame[i].r = code[i];
            return frame;
        }
    }
}
