// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in only: the frame loop that Unity's player runs. The host and the tests call Step once a frame.
    /// A message that throws is logged and the frame goes on, as in Unity; the exceptions are kept in errors.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Exceptions thrown by game messages since the last Reset (also printed to stderr).</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>One frame: time, input, Start, Update, LateUpdate, physics, then the deferred destroys.</summary>
        public static void Step(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            Input.NextFrame();
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            SendToStarted("Update");
            SendToStarted("LateUpdate");
            foreach (Component c in components.ToArray())
            {
                if (c is Rigidbody body && !body.destroyed && body.gameObject.activeInHierarchy) body.Simulate(Time.deltaTime);
            }
            RunDestroys(false);
        }

        /// <summary>Destroys everything (OnDestroy runs) and resets Time and Input.</summary>
        public static void Reset()
        {
            for (int round = 0; round < 10 && objects.Count > 0; round++)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.destroyed && go.transform.parent is null) QueueDestroy(go, 0f);
                }
                RunDestroys(true);
            }
            objects.Clear();
            components.Clear();
            destroyQueue.Clear();
            Time.Reset();
            Input.Reset();
            errors.Clear();
        }

        static void SendToStarted(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && b.started && b.isActiveAndEnabled) Call(b, message);
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Register(Component c)
        {
            components.Add(c);
        }

        /// <summary>The message method: looked up by name from the most derived class upward, any access, no parameters.</summary>
        static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
            }
            messageCache[(type, message)] = found;
            return found;
        }

        /// <summary>Sends a message, if the behaviour has such a method.</summary>
        internal static void Call(MonoBehaviour b, string message)
        {
            MethodInfo method = FindMessage(b.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                errors.Add(inner);
                Debug.LogError(b.GetType().Name + "." + message + ": " + inner);
            }
        }

        /// <summary>Awake, once, for a behaviour whose object has become active.</summary>
        internal static void Wake(Behaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            if (b is MonoBehaviour mb) Call(mb, "Awake");
        }

        /// <summary>Wakes the behaviours in this subtree whose objects have become active.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (go.isAsset || go.destroyed) return;
            go.activeNotified = go.activeInHierarchy;
            if (go.activeNotified)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && !b.destroyed) Wake(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) RefreshActive(child.gameObject);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        /// <summary>Destroys what is due (all when everything); destroys queued by OnDestroy run in the same pass.</summary>
        static void RunDestroys(bool everything)
        {
            while (true)
            {
                List<Object> due = new List<Object>();
                destroyQueue.RemoveAll(item =>
                {
                    if (!everything && item.Value > Time.time) return false;
                    due.Add(item.Key);
                    return true;
                });
                if (due.Count == 0) break;
                foreach (Object obj in due) DestroyNow(obj);
            }
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject o in tree)
                {
                    foreach (Component c in o.components.ToArray())
                    {
                        if (c is Behaviour b) Retire(b);
                    }
                }
                foreach (GameObject o in tree)
                {
                    foreach (Component c in o.components) c.destroyed = true;
                    o.destroyed = true;
                }
                go.transform.SetParentRaw(null);
            }
            else
            {
                Component comp = (Component)obj;
                if (comp is Behaviour b) Retire(b);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
        }

        /// <summary>OnDestroy if it ever woke.</summary>
        static void Retire(Behaviour b)
        {
            if (!b.destroyed && b.awoken && b is MonoBehaviour mb) Call(mb, "OnDestroy");
        }

        static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children) CollectTree(child.gameObject, tree);
        }
    }
}
