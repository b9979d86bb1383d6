// Stand-in for UnityEngine's AudioSource, AudioClip, AudioListener and UnityEngine.Audio.AudioMixer: state holders, no sound is made; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        private bool _playing;

        // Stand-in only: the clip last started by Play or PlayOneShot.
        public AudioClip lastPlayedClip { get; private set; }

        /// <summary>
        /// No clip ever ends, so isPlaying stays true until Stop or disabling, unlike Unity, where
        /// it turns false when a non-looping clip finishes.
        /// </summary>
        public bool isPlaying => _playing && enabled && gameObject.activeInHierarchy;

        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            _playing = true;
            lastPlayedClip = clip;
        }

        public void Stop() => _playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (enabled && gameObject.activeInHierarchy) lastPlayedClip = clip;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
