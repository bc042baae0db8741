// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>A sound asset: its name and length in seconds (read from a .wav header; 0 when unknown).</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        internal AudioClip(string name, string file)
        {
            this.name = name;
            if (file != null && file.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)) length = WavLength(file);
        }

        static float WavLength(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            int byteRate = 0;
            for (int pos = 12; pos + 8 <= data.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(data, pos, 4);
                int size = BitConverter.ToInt32(data, pos + 4);
                if (size < 0) break;
                if (id == "fmt " && pos + 16 <= data.Length) byteRate = BitConverter.ToInt32(data, pos + 16);
                if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0f;
                pos += 8 + size + (size & 1);
            }
            return 0f;
        }
    }
}
