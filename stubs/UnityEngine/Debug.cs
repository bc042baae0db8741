// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;

namespace UnityEngine
{
    /// <summary>The console: everything goes to stderr.</summary>
    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}
