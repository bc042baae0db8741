// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The save folder: env GAME_DATA_PATH, else LocalApplicationData/SGame. Made if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SGame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
