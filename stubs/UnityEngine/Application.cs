// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The save folder: env GAME_DATA_PATH, else LocalApplicationData/SGame.</summary>
        public static string persistentDataPath
        {
            get
            {
                return Environment.GetEnvironmentVariable("GAME_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SGame");
            }
        }
    }
}
