// Stand-in for AudioSource and AudioClip: playback state on virtual time, nothing heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    // A clip plays for its length divided by pitch (forever when looping); one-shots count as playing too.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        [System.NonSerialized] bool playing;
        [System.NonSerialized] float startPos;
        [System.NonSerialized] double startAt, oneShotEnd;

        public float time
        {
            get
            {
                if (!playing || clip == null) return startPos;
                float t = startPos + (float)(Time.real - startAt) * pitch;
                return loop && clip.length > 0 ? t % clip.length : Mathf.Min(t, clip.length);
            }
            set { startPos = value; startAt = Time.real; }
        }

        public bool isPlaying => playing && clip != null && (loop || time < clip.length) || Time.real < oneShotEnd;

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            startAt = Time.real;
        }

        public void Stop() { playing = false; startPos = 0; oneShotEnd = 0; }

        /// <summary>
        /// volumeScale is ignored here because nothing is heard, whereas Unity uses it to scale the
        /// one-shot's loudness; only how long the source counts as playing is tracked.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) oneShotEnd = System.Math.Max(oneShotEnd, Time.real + clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch)));
        }
    }
}
