// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
namespace UnityEngine
{
    /// <summary>An axis-aligned box.</summary>
    public struct Bounds
    {
        Vector3 c;
        Vector3 e;

        public Bounds(Vector3 center, Vector3 size)
        {
            c = center;
            e = size * 0.5f;
        }

        /// <summary>
        /// Read-only in this stub; Unity's Bounds also lets center and size be set.
        /// </summary>
        public Vector3 center { get { return c; } }
        public Vector3 size { get { return e * 2f; } }
        public Vector3 extents { get { return e; } }
        public Vector3 min { get { return c - e; } }
        public Vector3 max { get { return c + e; } }

        public bool Intersects(Bounds other)
        {
            Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
            return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }

        public void Expand(float amount)
        {
            e += new Vector3(amount, amount, amount) * 0.5f;
        }
    }
}
