// Stand-in for Unity's engine (UnityEngine): legacy Animation with its states and clips, and Animator parameters.
// Written from the game's calls; not Unity's code. Clips hold no curves: states only keep time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once, Loop }

    public class AnimationClip : Object
    {
        // Seconds; set by the start for its placeholder clips.
        public float length { get; set; }
        // How a state of this clip wraps by default (Unity keeps it on the imported clip).
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            wrapMode = clip.wrapMode;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float time { get; set; }
        public float speed { get; set; } = 1;
        public float weight { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }

        public float normalizedTime
        {
            get { return length > 0 ? time / length : 0; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                states.TryGetValue(name, out state);
                return state;
            }
        }

        public void AddClip(AnimationClip clip, string name) { states[name] = new AnimationState(clip, name); }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state == null ? null : state.clip;
        }

        // Plays that state alone; a state already playing is not rewound.
        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null) return false;
            foreach (AnimationState other in states.Values)
                if (other != state) StopState(other);
            state.enabled = true;
            state.weight = 1;
            return true;
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null) StopState(state);
        }

        public void Stop()
        {
            foreach (AnimationState state in states.Values) StopState(state);
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in states.Values)
                    if (state.enabled) return true;
                return false;
            }
        }

        static void StopState(AnimationState state)
        {
            state.enabled = false;
            state.time = 0;
        }

        internal override void EngineUpdate()
        {
            foreach (AnimationState state in states.Values)
            {
                if (!state.enabled) continue;
                state.time += state.speed * Time.deltaTime;
                if (state.wrapMode == WrapMode.Loop)
                {
                    if (state.length > 0) state.time = Mathf.Repeat(state.time, state.length);
                }
                else if (state.time > state.length || state.time < 0)
                {
                    StopState(state);
                }
            }
        }
    }

    // Keeps the controller's parameters; unset ones read false / 0.
    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name) { return bools.GetValueOrDefault(name); }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name) { return floats.GetValueOrDefault(name); }
    }
}
