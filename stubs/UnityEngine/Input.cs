// A stand-in for the Unity engine: the keyboard, answered from the set of keys that the host holds.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { A, D, E, F, S, W, Return, Space, F1 }

    public static class Input
    {
        /// <summary>
        /// For the host: the keys held now.
        /// </summary>
        public static HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return heldKeys.Contains(key);
        }
    }
}
