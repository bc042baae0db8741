// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// The plainest prefab: a text file, one object a line: its path under the root ("/" = the root, named
    /// after the file), its component type names (simple or full), then "field=child/path" (a public field or
    /// property of that line's components gets the object, transform or component of its type found at
    /// child/path from that line's object; "." is the object itself) or "field=@value" (a literal; "@\"a b\""
    /// keeps spaces), and "inactive". '#' starts a comment line.
    /// </summary>
    internal sealed class Prefab
    {
        sealed class Line
        {
            public int number;
            public string path;
            public bool inactive;
            public readonly List<string> types = new List<string>();
            public readonly List<KeyValuePair<string, string>> binds = new List<KeyValuePair<string, string>>();
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static bool loadedAll;

        readonly string file;
        readonly string rootName;
        readonly List<Line> lines = new List<Line>();

        Prefab(string file, string rootName)
        {
            this.file = file;
            this.rootName = rootName;
        }

        internal static Prefab Parse(string file, string rootName)
        {
            Prefab prefab = new Prefab(file, rootName);
            string[] text = File.ReadAllLines(file);
            for (int i = 0; i < text.Length; i++)
            {
                List<string> tokens = Tokenize(text[i]);
                if (tokens.Count == 0 || tokens[0].StartsWith("#")) continue;
                Line line = new Line { number = i + 1, path = tokens[0].Trim('/') };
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

        /// <summary>Splits on white space; a double-quoted part keeps its spaces (quotes dropped).</summary>
        static List<string> Tokenize(string text)
        {
            List<string> tokens = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in text)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) tokens.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(ch);
                    any = true;
                }
            }
            if (any) tokens.Add(current.ToString());
            return tokens;
        }

        /// <summary>Builds the tree, binds the fields, then (live, not asset) runs Awake/OnEnable of the active objects.</summary>
        internal GameObject Build(bool asset)
        {
            Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
            GameObject root = new GameObject(rootName, asset, true);
            made[""] = root;
            foreach (Line line in lines)
            {
                GameObject go = Ensure(made, line.path, asset);
                if (line.inactive) go.SetActive(false);
                foreach (string typeName in line.types) go.AddComponent(ResolveType(typeName, line));
            }
            foreach (Line line in lines)
            {
                foreach (KeyValuePair<string, string> bind in line.binds) Bind(made[line.path], bind.Key, bind.Value, line);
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

        void Bind(GameObject go, string field, string value, Line line)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            // the line's own components first, the transform last
            foreach (Component c in go.components.OrderBy(c => c is Transform))
            {
                FieldInfo fi = c.GetType().GetField(field, flags);
                PropertyInfo pi = fi == null ? c.GetType().GetProperty(field, flags) : null;
                MethodInfo setter = pi?.GetSetMethod(true);
                if (fi == null && setter == null) continue;
                Type type = fi != null ? fi.FieldType : pi.PropertyType;
                object v = value.StartsWith("@") ? Literal(value.Substring(1), type, line) : Target(go, value, type, line);
                if (fi != null) fi.SetValue(c, v);
                else setter.Invoke(c, new[] { v });
                return;
            }
            throw Error(line, "no component of " + go.name + " has a public field or property '" + field + "'");
        }

        object Target(GameObject go, string path, Type type, Line line)
        {
            Transform at = path == "." ? go.transform : go.transform.Find(path);
            if (at is null) throw Error(line, "no child '" + path + "' under " + go.name);
            object v = type == typeof(GameObject) ? at.gameObject : typeof(Component).IsAssignableFrom(type) ? at.GetComponent(type) : null;
            if (v == null) throw Error(line, "'" + path + "' has no " + type.Name);
            return v;
        }

        object Literal(string text, Type type, Line line)
        {
            try
            {
                if (type == typeof(string)) return text;
                if (type.IsEnum) return Enum.Parse(type, text, true);
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
            {
                throw Error(line, "'" + text + "' is not a " + type.Name);
            }
        }

        Type ResolveType(string typeName, Line line)
        {
            if (typeCache.TryGetValue(typeName, out Type cached)) return cached;
            List<Type> found = Candidates(typeName);
            if (found.Count == 0 && !loadedAll)
            {
                LoadAllAssemblies();
                found = Candidates(typeName);
            }
            if (found.Count != 1)
            {
                throw Error(line, found.Count == 0 ? "no component type '" + typeName + "'"
                    : "'" + typeName + "' is ambiguous: " + string.Join(", ", found.Select(t => t.FullName)));
            }
            typeCache[typeName] = found[0];
            return found[0];
        }

        /// <summary>Component types named so (full name first, else simple name) in the assemblies that use the engine.</summary>
        static List<Type> Candidates(string typeName)
        {
            Assembly engine = typeof(Component).Assembly;
            List<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name)).ToList();
            List<Type> byFull = assemblies.Select(a => a.GetType(typeName)).Where(IsComponent).Distinct().ToList();
            if (byFull.Count > 0) return byFull;
            return assemblies.SelectMany(Types).Where(t => t.Name == typeName && IsComponent(t)).Distinct().ToList();
        }

        static bool IsComponent(Type t)
        {
            return t != null && typeof(Component).IsAssignableFrom(t);
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>Game code may not be loaded yet when a test loads a prefab first: load the app's own assemblies.</summary>
        static void LoadAllAssemblies()
        {
            loadedAll = true;
            HashSet<string> loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string name = Path.GetFileNameWithoutExtension(dll);
                if (loaded.Contains(name)) continue;
                try
                {
                    Assembly.Load(new AssemblyName(name));
                }
                catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException)
                {
                    Debug.LogWarning("prefab types: cannot load " + name + ": " + e.Message);
                }
            }
        }

        Exception Error(Line line, string message)
        {
            return new InvalidDataException(file + ":" + line.number + ": " + message);
        }

        /// <summary>Instantiate: builds a new tree from a loaded prefab (or a component of its root).</summary>
        internal static Object Clone(Object original)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null || source.prefab == null)
            {
                throw new NotSupportedException("Instantiate clones only prefabs loaded by Resources.Load (or a component of their root): " + original.name);
            }
            GameObject clone = source.prefab.Build(false);
            if (original is GameObject) return clone;
            int index = source.components.IndexOf((Component)original);
            return index < clone.components.Count && clone.components[index].GetType() == original.GetType()
                ? clone.components[index] : clone.GetComponent(original.GetType());
        }
    }
}
