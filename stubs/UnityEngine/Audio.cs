// Stand-in for the Unity engine: AudioClip and AudioSource (state only, no sound).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] internal float _length = 1f;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private bool _loop, _playOnAwake = true;
        [SerializeField] private float _volume = 1f, _pitch = 1f;
        [SerializeField] private int _priority = 128;
        private bool _playing;
        private double _startTime;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set { _playOnAwake = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        public int priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        // A clip that does not loop plays for its length in game time.
        public bool isPlaying
        {
            // Pitch is ignored here, while in Unity a pitch of 2 ends the clip in half its length.
            get { return _playing && _clip != null && (_loop || Time._time - _startTime < _clip._length); }
        }

        public void Play()
        {
            _playing = true;
            _startTime = Time._time;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Pause()
        {
            // Unlike Unity, this pause forgets the position, just as Stop does.
            _playing = false;
        }
    }
}
