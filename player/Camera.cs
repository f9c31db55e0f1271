// Part of the player (the engine's part of starting the game): the QR camera's input, set by the `scan` command.
namespace Player
{
    public static class Camera
    {
        /// <summary>The text of the last QR code held up to the camera (null when none).</summary>
        public static string Scanned;
    }
}
