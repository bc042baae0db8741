// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
namespace UnityEngine
{
    /// <summary>Plays nothing audible: it is playing for the clip's length (unscaled time, divided by pitch).</summary>
    public sealed class AudioSource : Behaviour
    {
        float endTime = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        public bool isPlaying { get { return Time.unscaledTime < endTime; } }

        public void Play()
        {
            endTime = Time.unscaledTime + clip.length / pitch;
        }
    }
}
