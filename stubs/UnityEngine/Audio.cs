// Stand-in for the Unity engine (not Unity's code): clips of samples and sources that play them in
// time with the simulated clock.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] samples;
        int frequency;
        public float length => samples.Length / (float)frequency;

        /// <summary>A mono clip; the host fills it with SetData.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, samples = new float[lengthSamples * channels], frequency = frequency };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, samples, offsetSamples, Math.Min(data.Length, samples.Length - offsetSamples));
            return true;
        }

        internal float Sample(float seconds, int offset)
        {
            var i = (int)(seconds * frequency) + offset;
            return i >= 0 && i < samples.Length ? samples[i] : 0;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;
        public bool loop;
        bool playing;
        float startedAt, offset;

        float elapsed => Time.time - startedAt + offset;
        public bool isPlaying => playing && clip != null && (loop || elapsed < clip.length);

        /// <summary>The play position; 0 when not playing. Set before Play, it is where Play starts.</summary>
        public float time
        {
            get => isPlaying ? elapsed % clip.length : 0;
            set { offset = value; startedAt = Time.time; }
        }

        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() { playing = false; offset = 0; }

        /// <summary>The samples that led up to the play position, times the volume.</summary>
        public void GetOutputData(float[] samples, int channel)
        {
            var now = time;
            for (int i = 0; i < samples.Length; i++)
                samples[i] = isPlaying ? clip.Sample(now, i - samples.Length) * volume : 0;
        }
    }
}
