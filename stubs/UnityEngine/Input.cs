// Stand-in for the Unity engine: Input, fed by the host (Engine.PressKey, SetPointer, SetTouch); each Down/Up edge lasts one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        internal static readonly List<KeyValuePair<Vector3, bool>> pendingPointer = new List<KeyValuePair<Vector3, bool>>();
        internal static bool pendingTouchSet;
        internal static Touch? pendingTouch;

        static readonly List<KeyCode> held = new List<KeyCode>();
        static readonly List<KeyCode> down = new List<KeyCode>();
        static readonly List<KeyCode> up = new List<KeyCode>();
        static Vector3 mouse;
        static bool pointerHeld, mouseHeld, mouseDown, mouseUp;
        static Touch? touch;

        internal static void Reset()
        {
            pendingKeys.Clear();
            pendingPointer.Clear();
            pendingTouchSet = false;
            pendingTouch = null;
            held.Clear();
            down.Clear();
            up.Clear();
            mouse = Vector3.zero;
            pointerHeld = mouseHeld = mouseDown = mouseUp = false;
            touch = null;
        }

        // Called by Engine.Step at the start of a frame.
        internal static void NextFrame()
        {
            up.Clear();
            up.AddRange(held);    // a pressed key is held for one frame
            held.Clear();
            down.Clear();
            foreach (KeyCode k in pendingKeys)
                if (!down.Contains(k))
                    down.Add(k);
            held.AddRange(down);
            pendingKeys.Clear();

            if (pendingPointer.Count > 0)
            {
                mouse = pendingPointer[0].Key;
                pointerHeld = pendingPointer[0].Value;
                pendingPointer.RemoveAt(0);
            }

            if (pendingTouchSet)
            {
                touch = pendingTouch;
                pendingTouchSet = false;
                pendingTouch = null;
            }
            else if (touch.HasValue)
            {
                TouchPhase p = touch.Value.phase;
                if (p == TouchPhase.Ended || p == TouchPhase.Canceled)
                    touch = null;
                else
                    touch = new Touch { position = touch.Value.position, phase = TouchPhase.Stationary, fingerId = touch.Value.fingerId, tapCount = touch.Value.tapCount };
            }

            // Touches drive the mouse too, as the engine's simulateMouseWithTouches does.
            bool touching = touch.HasValue && touch.Value.phase != TouchPhase.Ended && touch.Value.phase != TouchPhase.Canceled;
            if (touch.HasValue)
                mouse = touch.Value.position;
            bool now = pointerHeld || touching;
            mouseDown = now && !mouseHeld;
            mouseUp = !now && mouseHeld;
            mouseHeld = now;
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || (key == KeyCode.Mouse0 && mouseHeld); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key) || (key == KeyCode.Mouse0 && mouseDown); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key) || (key == KeyCode.Mouse0 && mouseUp); }

        public static bool anyKeyDown { get { return down.Count > 0 || mouseDown; } }

        /// <summary>
        /// Only button 0 is simulated. Unity also reports the right button (1) and middle button
        /// (2), which always give false here.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        // "Fire1" is the left mouse button.
        public static bool GetButton(string buttonName) { return buttonName == "Fire1" && mouseHeld; }
        /// <summary>
        /// Any name other than "Fire1" gives false here, where Unity throws an ArgumentException
        /// for a button it has no setup for. Only the left mouse button counts as "Fire1" here.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && mouseDown; }

        public static Vector3 mousePosition { get { return mouse; } }

        /// <summary>
        /// At most one touch is simulated, so this is 0 or 1. Unity reports every finger on the
        /// screen.
        /// </summary>
        public static int touchCount { get { return touch.HasValue ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !touch.HasValue)
                throw new System.ArgumentException("Index out of bounds.");
            return touch.Value;
        }

        public static Touch[] touches { get { return touch.HasValue ? new[] { touch.Value } : new Touch[0]; } }
    }
}
