// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener (plain, for running the scripts outside Unity).
namespace UnityEngine
{
    // A clip is a name and a length in seconds; nothing is heard.
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public AudioClip() { }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public static AudioClip Create(string name, float length) => new AudioClip(name, length);
    }

    // isPlaying while a clip (Play, or a one-shot) plays for its length, or until Stop when looping.
    public class AudioSource : Behaviour
    {
        float _endTime = float.NegativeInfinity;
        bool _playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public bool isPlaying =>
            _playing && isActiveAndEnabled && ((loop && clip != null) || Time.time < _endTime);

        public void Play()
        {
            if (clip == null) return;
            _playing = true;
            _endTime = Time.time + clip.length;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            _playing = true;
            _endTime = Mathf.Max(_endTime, Time.time + clip.length);
        }

        public void Stop()
        {
            _playing = false;
            _endTime = float.NegativeInfinity;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
