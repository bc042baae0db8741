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

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    /// <summary>A component that can be switched off: it then gets no Start, Update or LateUpdate.</summary>
    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Setting this calls no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;

        internal bool isActiveAndEnabled { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    /// <summary>Game scripts. Awake, Start, Update, LateUpdate and OnDestroy are found by name.</summary>
    public class MonoBehaviour : Behaviour
    {
    }
}
