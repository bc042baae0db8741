// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Place in the tree. Rotation is kept but not applied to positions:
    /// world position = parent.position + Vector3.Scale(parent.lossyScale, localPosition).
    /// </summary>
    public class Transform : Component
    {
        Transform parentTrs;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        internal Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 position
        {
            get { return parentTrs is null ? localPosition : parentTrs.position + Vector3.Scale(parentTrs.lossyScale, localPosition); }
            set { localPosition = parentTrs is null ? value : Divide(value - parentTrs.position, parentTrs.lossyScale); }
        }

        public Vector3 lossyScale
        {
            get { return parentTrs is null ? localScale : Vector3.Scale(parentTrs.lossyScale, localScale); }
        }

        public Quaternion rotation
        {
            get { return parentTrs is null ? localRotation : Quaternion.Multiply(parentTrs.rotation, localRotation); }
            set { localRotation = parentTrs is null ? value : Quaternion.Multiply(Quaternion.Inverse(parentTrs.rotation), value); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        /// <summary>Setting it keeps the world position, rotation and scale, like Unity.</summary>
        public Transform parent { get { return parentTrs; } set { SetParent(value, true); } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            SetParentRaw(newParent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = newParent is null ? scale : Divide(scale, newParent.lossyScale);
            }
            Engine.RefreshActive(gameObject);
        }

        /// <summary>Relinks without keeping world values and without activation messages (prefab building).</summary>
        internal void SetParentRaw(Transform newParent)
        {
            if (!(parentTrs is null)) parentTrs.children.Remove(this);
            parentTrs = newParent;
            if (!(newParent is null)) newParent.children.Add(this);
        }

        /// <summary>Takes the place of another transform of the same object (RectTransform replacing Transform).</summary>
        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentTrs = old.parentTrs;
            if (!(parentTrs is null)) parentTrs.children[parentTrs.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (Transform child in children) child.parentTrs = this;
            old.children.Clear();
            old.parentTrs = null;
        }

        /// <summary>Finds a descendant by a path of child names, "a/b"; inactive children too.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part && !child.destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null) return null;
                current = next;
            }
            return current;
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }
}
