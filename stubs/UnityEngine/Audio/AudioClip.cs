// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
namespace UnityEngine
{
    /// <summary>A sound asset, known by its name; a blank placeholder lasts no time.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        internal AudioClip(string name)
        {
            this.name = name;
        }
    }
}
