// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        /// <summary>activeInHierarchy as last announced to the behaviours (Awake).</summary>
        internal bool activeNotified;
        /// <summary>Part of a loaded prefab: never runs, never found.</summary>
        internal bool isAsset;
        /// <summary>For a prefab asset's root: what Instantiate builds from.</summary>
        internal Prefab prefab;

        public Transform transform { get; internal set; }

        public GameObject(string name) : this(name, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool deferActivation)
        {
            this.name = name;
            isAsset = asset;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!asset) Engine.Register(this);
            activeNotified = !asset && !deferActivation;
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Only Awake is sent, through Engine.RefreshActive; unlike Unity, behaviours get no
            // OnEnable or OnDisable, and deactivating an object sends nothing.
            Engine.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) return ToRectTransform();
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (!isAsset) Engine.Register(c);
            if (activeNotified && c is Behaviour b) Engine.Wake(b);
            return c;
        }

        /// <summary>Like Unity, adding a RectTransform replaces the plain Transform in place.</summary>
        RectTransform ToRectTransform()
        {
            if (transform is RectTransform rect) return rect;
            Transform old = transform;
            rect = new RectTransform();
            rect.gameObject = this;
            rect.TakeOver(old);
            components[0] = rect;
            transform = rect;
            old.destroyed = true;
            if (!isAsset) Engine.Register(rect);
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) list.Add(t);
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectInChildren(list);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list)
        {
            if (!activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children) child.gameObject.CollectInChildren(list);
        }

        /// <summary>Calls the method of that name (no parameters, any access) on every behaviour of the object.</summary>
        public void SendMessage(string methodName)
        {
            // Nothing is logged when no behaviour has the method, unlike Unity's default
            // SendMessage, which reports a missing receiver; methods that take a parameter are
            // never matched here.
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed) Engine.Call(b, methodName);
            }
        }
    }
}
