// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Loads from the Resources folder beside the program: GameObject from path.prefab and TextAsset from
    /// path.txt (null when missing); Sprite and AudioClip are blank placeholders named after the path.
    /// </summary>
    public static class Resources
    {
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (!cache.TryGetValue((typeof(T), path), out Object found))
            {
                found = Find(path, typeof(T));
                if (found != null) cache[(typeof(T), path)] = found;
            }
            return (T)found;
        }

        static Object Find(string path, Type type)
        {
            string file = Path.Combine(root, path);
            string name = Path.GetFileName(file);
            if (type == typeof(GameObject))
            {
                return File.Exists(file + ".prefab") ? Prefab.Parse(file + ".prefab", name).Build(true) : null;
            }
            if (type == typeof(TextAsset))
            {
                return File.Exists(file + ".txt") ? new TextAsset(name, File.ReadAllText(file + ".txt")) : null;
            }
            return type == typeof(AudioClip) ? new AudioClip(name) : new Sprite(name);
        }
    }
}
