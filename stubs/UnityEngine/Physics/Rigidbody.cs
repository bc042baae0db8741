// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
namespace UnityEngine
{
    /// <summary>Plainest physics: moves by its velocity and gravity each frame, and stops on the floor y = 0.</summary>
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        internal void Simulate(float dt)
        {
            if (isKinematic) return;
            Vector3 v = velocity;
            if (useGravity) v += Physics.gravity * dt;
            Vector3 pos = transform.position + v * dt;
            if (pos.y < 0f)
            {
                pos.y = 0f;
                v.y = 0f;
            }
            velocity = v;
            transform.position = pos;
        }
    }
}
