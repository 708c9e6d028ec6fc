// Stand-in for Unity's UnityEngine.AudioSource and AudioClip: play state and settings are kept and a
// playing source stops by itself when its clip's length has run out on the frame clock; no sound is made.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour
    {
        bool _playing;
        bool _paused;
        float _startTime;
        float _pausedAt;
        float _oneShotEnd = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        float ClipSeconds => clip != null ? clip.length / (Mathf.Abs(pitch) > 0.0001f ? Mathf.Abs(pitch) : 1f) : 0f;

        public bool isPlaying
        {
            get
            {
                if (_paused) return false;
                bool main = _playing && clip != null && (loop || Time.time - _startTime < ClipSeconds);
                if (_playing && !main && !loop) _playing = false;
                bool shot = _oneShotEnd >= 0f && Time.time < _oneShotEnd;
                return main || shot;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            _playing = true;
            _paused = false;
            _startTime = Time.time;
        }


        public void Stop()
        {
            _playing = false;
            _paused = false;
            _oneShotEnd = -1f;
        }

        public void Pause()
        {
            if (_paused || !isPlaying) return;
            _paused = true;
            _pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            _startTime += Time.time - _pausedAt;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>
        /// volumeScale is ignored, and the one-shot only extends the time isPlaying reports,
        /// whereas Unity plays the clip at the source volume times volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            float end = Time.time + clip.length / (Mathf.Abs(pitch) > 0.0001f ? Mathf.Abs(pitch) : 1f);
            if (end > _oneShotEnd) _oneShotEnd = end;
        }
    }
}
