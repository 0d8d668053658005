// Stand-in for the Unity engine (UnityEngine): Resources, AudioClip and AudioSource. There is no
// sound device: a source keeps its settings and counts as playing until its clip has run out,
// unless it loops.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>A clip for a sound file under Resources/ beside the program (path without extension), else null.</summary>
        public static Object Load(string path)
        {
            string folder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", System.IO.Path.GetDirectoryName(path));
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, System.IO.Path.GetFileName(path) + ".wav").FirstOrDefault()
                : null;
            if (file == null)
            {
                return null;
            }
            // A plain PCM WAV file: the byte rate at offset 28, the samples after the 44-byte header.
            byte[] bytes = File.ReadAllBytes(file);
            return new AudioClip { name = System.IO.Path.GetFileName(path), length = (bytes.Length - 44) / (float)BitConverter.ToInt32(bytes, 28) };
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        private bool playing;
        private float startTime;
        private float position;

        public float time
        {
            get { return playing ? Elapsed % Math.Max(Length, 1e-3f) : position; }
            set
            {
                position = value;
                startTime = Time.time - value;
            }
        }

        public bool isPlaying
        {
            get { return playing && (loop || Elapsed < Length); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time - position;
        }

        public void Stop()
        {
            playing = false;
            position = 0;
        }

        public void Pause()
        {
            position = time;
            playing = false;
        }

        private float Elapsed
        {
            get { return Time.time - startTime; }
        }

        private float Length
        {
            get { return clip == null ? 0 : clip.length; }
        }
    }
}
