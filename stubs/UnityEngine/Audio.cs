// Stand-in for Unity's engine (UnityEngine): audio sources, clips and the listener (no sound is made).
// Written from the game's calls; not Unity's code.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds; set by the start for its placeholder clips.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        float sourceVolume = 1;
        bool playing;
        float startTime;

        public AudioClip clip { get; set; }
        public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1;
        public float pan { get; set; }
        public bool loop { get; set; }

        // Disabling a source stops it, as in Unity.
        public override bool enabled
        {
            get { return base.enabled; }
            set { if (!value) playing = false; base.enabled = value; }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.realtimeSinceStartup;
        }

        public void Stop() { playing = false; }

        // Plays clip.length / pitch seconds of real time unless looping.
        public bool isPlaying
        {
            get
            {
                if (!playing || !enabled || !gameObject.activeInHierarchy || clip == null) return false;
                return loop || Time.realtimeSinceStartup - startTime < clip.length / pitch;
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }
}
