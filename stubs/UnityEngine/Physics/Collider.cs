// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;

namespace UnityEngine
{
    /// <summary>A shape in the world. Overlaps are the game's own tests on bounds.</summary>
    public abstract class Collider : Component
    {
        public bool isTrigger { get; set; }

        /// <summary>The world box (rotation not applied).</summary>
        public abstract Bounds bounds { get; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>position + center * lossyScale, size * |lossyScale|.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 box = Vector3.Scale(size, scale);
                return new Bounds(transform.position + Vector3.Scale(center, scale), new Vector3(Math.Abs(box.x), Math.Abs(box.y), Math.Abs(box.z)));
            }
        }
    }
}
