// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Key state. The host and the tests press keys with SetKey; a change shows from the next frame on.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();

        /// <summary>Stand-in only: press (true) or release (false) a key.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) pressed.Add(key);
            else pressed.Remove(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && !heldBefore.Contains(key);
        }

        internal static void NextFrame()
        {
            heldBefore = held;
            held = new HashSet<KeyCode>(pressed);
        }

        internal static void Reset()
        {
            pressed.Clear();
            held.Clear();
            heldBefore.Clear();
        }
    }
}
