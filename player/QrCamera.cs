// Part of the player (the engine's part of starting the game): the QR camera device, showing the scanned text as a QR code.
using UnityEngine;
using ZXing;
using ZXing.Common;

namespace Player
{
    static class QrCamera
    {
        /// <summary>Holds a QR code of the text up to the camera: ZXing's writer draws it into the camera's frame.</summary>
        public static void Show(string text)
        {
            int size = WebCamTexture.Size;
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions { Width = size, Height = size, Margin = 2 }
            };
            ZXing.Rendering.PixelData image = writer.Write(text);
            Color32[] frame = new Color32[size * size];
            for (int y = 0; y < size && y < image.Height; y++)
                for (int x = 0; x < size && x < image.Width; x++)
                {
                    int i = (y * image.Width + x) * 4;   // BGRA, top row first
                    frame[(size - 1 - y) * size + x] = new Color32(image.Pixels[i + 2], image.Pixels[i + 1], image.Pixels[i], 255);
                }
            Engine.CameraFrame = frame;
        }
    }
}
