// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The plainest prefab: a text file, one object a line: its path under the root ("/" = the root, named
    /// after the file), its component type names (simple or full), then "field=child/path" (a public field of
    /// that line's components gets the component of its type found at child/path from that line's object)
    /// or "field=@value" (a literal), and "inactive". '#' starts a comment line.
    /// </summary>
    internal sealed class Prefab
    {
        sealed class Line
        {
            public string path;
            public bool inactive;
            public readonly List<string> types = new List<string>();
            public readonly List<KeyValuePair<string, string>> binds = new List<KeyValuePair<string, string>>();
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        readonly string rootName;
        readonly List<Line> lines = new List<Line>();

        Prefab(string rootName)
        {
            this.rootName = rootName;
        }

        internal static Prefab Parse(string file, string rootName)
        {
            Prefab prefab = new Prefab(rootName);
            foreach (string text in File.ReadAllLines(file))
            {
                string[] tokens = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0 || tokens[0].StartsWith("#")) continue;
                Line line = new Line { path = tokens[0].Trim('/') };
                foreach (string token in tokens.Skip(1))
                {
                    int eq = token.IndexOf('=');
                    if (token == "inactive") line.inactive = true;
                    else if (eq > 0) line.binds.Add(new KeyValuePair<string, string>(token.Substring(0, eq), token.Substring(eq + 1)));
                    else line.types.Add(token);
                }
                prefab.lines.Add(line);
            }
            return prefab;
        }

        /// <summary>Builds the tree, binds the fields, then (live, not asset) runs Awake of the active objects.</summary>
        internal GameObject Build(bool asset)
        {
            Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
            GameObject root = new GameObject(rootName, asset, true);
            made[""] = root;
            foreach (Line line in lines)
            {
                GameObject go = Ensure(made, line.path, asset);
                if (line.inactive) go.SetActive(false);
                foreach (string typeName in line.types) go.AddComponent(ResolveType(typeName));
            }
            foreach (Line line in lines)
            {
                foreach (KeyValuePair<string, string> bind in line.binds) Bind(made[line.path], bind.Key, bind.Value);
            }
            if (asset) root.prefab = this;
            else Engine.RefreshActive(root);
            return root;
        }

        static GameObject Ensure(Dictionary<string, GameObject> made, string path, bool asset)
        {
            if (made.TryGetValue(path, out GameObject go)) return go;
            int slash = path.LastIndexOf('/');
            GameObject parent = Ensure(made, slash < 0 ? "" : path.Substring(0, slash), asset);
            go = new GameObject(path.Substring(slash + 1), asset, true);
            go.transform.SetParentRaw(parent.transform);
            made[path] = go;
            return go;
        }

        static void Bind(GameObject go, string field, string value)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            foreach (Component c in go.components)
            {
                FieldInfo fi = c.GetType().GetField(field, flags);
                if (fi == null) continue;
                object v = value.StartsWith("@") ? Convert.ChangeType(value.Substring(1), fi.FieldType, CultureInfo.InvariantCulture) : go.transform.Find(value).GetComponent(fi.FieldType);
                fi.SetValue(c, v);
                return;
            }
        }

        /// <summary>The component type named so (full or simple name) in the assemblies that use the engine.</summary>
        static Type ResolveType(string typeName)
        {
            if (typeCache.TryGetValue(typeName, out Type cached)) return cached;
            Assembly engine = typeof(Component).Assembly;
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .Single(t => (t.FullName == typeName || t.Name == typeName) && typeof(Component).IsAssignableFrom(t));
            typeCache[typeName] = type;
            return type;
        }
    }
}
