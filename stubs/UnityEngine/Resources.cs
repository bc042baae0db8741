// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Loads from the folder root: GameObject from path.prefab (null when missing), TextAsset from path.txt,
    /// Sprite and AudioClip from any file of that name, else a blank placeholder named after it (never null).
    /// </summary>
    public static class Resources
    {
        static string rootPath;
        static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();
        static readonly string[] audioExtensions = { ".wav", ".mp3", ".ogg" };

        public static string root
        {
            get { return rootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set
            {
                rootPath = value;
                cache.Clear();
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }

        static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((type, path), out Object cached) && cached) return cached;
            Object found = Find(path, type);
            if (found) cache[(type, path)] = found;
            return found;
        }

        static Object Find(string path, Type type)
        {
            string file = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
            string name = Path.GetFileName(file);
            if (type == typeof(GameObject) || type.IsSubclassOf(typeof(Component)) || type == typeof(Object))
            {
                if (File.Exists(file + ".prefab"))
                {
                    GameObject asset = Prefab.Parse(file + ".prefab", name).Build(true);
                    return type == typeof(GameObject) || type == typeof(Object) ? asset : asset.GetComponent(type);
                }
                if (type != typeof(Object)) return null;
            }
            if ((type == typeof(TextAsset) || type == typeof(Object)) && File.Exists(file + ".txt"))
            {
                return new TextAsset(name, File.ReadAllText(file + ".txt"));
            }
            string[] files = FilesNamed(file);
            string audio = Array.Find(files, f => Array.IndexOf(audioExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0);
            if (type == typeof(AudioClip) || type == typeof(Object) && audio != null) return new AudioClip(name, audio);
            if (type == typeof(Sprite) || type == typeof(Object) && files.Length > 0) return new Sprite(name);
            return null;
        }

        static string[] FilesNamed(string file)
        {
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir)) return new string[0];
            string[] files = Directory.GetFiles(dir, Path.GetFileName(file) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }
    }
}
