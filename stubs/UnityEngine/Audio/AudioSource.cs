// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;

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
            if (clip is null) return;
            endTime = Time.unscaledTime + clip.length / Math.Max(Math.Abs(pitch), 0.01f);
        }
    }
}
