// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    /// <summary>A component that can be switched on and off; switching a live one sends OnEnable/OnDisable.</summary>
    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken;
        internal bool started;
        /// <summary>OnEnable was the last of OnEnable/OnDisable sent.</summary>
        internal bool enabledNotified;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!destroyed && awoken && gameObject.activeNotified) Engine.NotifyEnabled(this, value);
            }
        }

        internal bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    /// <summary>Game scripts. Awake, Start, Update, LateUpdate, OnEnable, OnDisable and OnDestroy are found by name.</summary>
    public class MonoBehaviour : Behaviour
    {
    }
}
