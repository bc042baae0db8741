// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
namespace UnityEngine
{
    /// <summary>Keeps its emission rate and play state; no particles are simulated.</summary>
    public sealed class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
        public bool isPlaying { get; private set; } = true;

        public void Play()
        {
            isPlaying = true;
        }
    }
}
