// Stand-in for the ZXing barcode library: reads the code that the WebCamTexture stand-in shows (UTF-8 bytes in the red channel, up to the first 0).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ZXing
{
    public class Result
    {
        public string Text { get; private set; }

        public Result(string text) { Text = text; }
    }

    public class BarcodeReader
    {
        /// <summary>The decoded code, or null when the frame shows none.</summary>
        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < rawColor32.Length && rawColor32[i].r != 0; i++)
                bytes.Add(rawColor32[i].r);
            return bytes.Count == 0 ? null : new Result(Encoding.UTF8.GetString(bytes.ToArray()));
        }
    }
}
