/*
 * Base component that forwards Awake and Start to the overridable OnAwake and OnStart. It also
 * gives subclasses cached lookups of their own or a child's Transform, GameObject or component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonoScriptBase : MonoBehaviour
{
    Dictionary<string, System.Object> dic = new Dictionary<string, System.Object>();
    void Awake()
    {
        OnAwake();
    }

    void Start()
    {
        OnStart();
    }

    public virtual void OnAwake()
    {

    }

    public virtual void OnStart()
    {
    }

    public T Get<T>(string name = "")
    {
        Type type = typeof(T);
        // The cache key is the type name plus the path: Get<Text>("Num/Text") uses "TextNum/Text",
        // and Get<Image>() uses "Image".
        string focusString = type.Name + (name == string.Empty ? "" : name);
        Transform trans = name == string.Empty ? transform : transform.Find(name);
        // A missing child is not cached, so it is searched for again on the next call. A found
        // child is cached even when it lacks the component, and from then on the call keeps
        // returning default.
        if (trans != null && !dic.ContainsKey(focusString))
        {
            object foucsObj = null;
            if (type == typeof(Transform))
            {
                foucsObj = trans;
            }
            else if (type == typeof(GameObject))
            {
                foucsObj = trans.gameObject;
            }
            else
            {
                foucsObj = trans.GetComponent(type);
            }
            dic.Add(focusString, foucsObj);
        }
        return dic.TryGetValue(focusString, out object obj) ? (T)obj : default(T);
    }
}
