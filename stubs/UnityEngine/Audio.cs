// Stand-in for UnityEngine's AudioClip, AudioSource and UnityEngine.Audio's AudioMixer (the engine is not available here; nothing is heard, a clip plays for its length in simulated time).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Audio state without sound: a clip's length is its samples over its frequency, and Create
    /// ignores channels and stream.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private int lengthSamples;
        private int frequency;

        private AudioClip()
        {
        }

        public float length
        {
            get { return frequency > 0 ? lengthSamples / (float)frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.lengthSamples = lengthSamples;
            clip.frequency = frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        private float volumeLevel = 1f;
        private bool playing;
        private float startTime;

        public AudioClip clip { get; set; }

        public float volume
        {
            get { return volumeLevel; }
            set { volumeLevel = Mathf.Clamp01(value); }
        }

        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null)
                {
                    return false;
                }
                return loop || Time.time - startTime < clip.length;
            }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true is returned, where Unity returns false for a parameter the
        /// mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}
