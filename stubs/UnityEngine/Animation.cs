// Stand-in for Unity's engine (UnityEngine): legacy Animation with its states and clips, and Animator parameters.
// Written from the game's calls; not Unity's code. A clip's curves are sampled linearly between keys and
// written each frame to the members they are bound to.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Once, Loop }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }
        public float value { get; set; }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Linear between the keys (in time order), held before the first and after the last.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time < keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public class AnimationClip : Object
    {
        internal readonly List<CurveBinding> curves = new List<CurveBinding>();

        // Seconds; set by the start for its placeholder clips.
        public float length { get; set; }
        // How a state of this clip wraps by default (Unity keeps it on the imported clip).
        public WrapMode wrapMode { get; set; }

        // Binds a curve to a member of the component of that type at relativePath below the animated
        // object ("" is the object itself): a field or property, or a member of one, e.g. "localPosition.y".
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.Add(new CurveBinding { path = relativePath, type = type, property = propertyName.Split('.'), curve = curve });
        }
    }

    internal class CurveBinding
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public string path;
        public Type type;
        public string[] property;
        public AnimationCurve curve;

        public void Write(Transform root, float time)
        {
            Transform at = path == "" ? root : root.Find(path);
            Component target = at == null ? null : at.GetComponent(type);
            if (target != null) Set(target, 0, curve.Evaluate(time));
        }

        // Sets property[i..] below owner to value and gives owner back (a struct comes back as the changed copy).
        object Set(object owner, int i, float value)
        {
            FieldInfo field = owner.GetType().GetField(property[i], Members);
            PropertyInfo member = field == null ? owner.GetType().GetProperty(property[i], Members) : null;
            object inner = value;
            if (i + 1 < property.Length) inner = Set(field != null ? field.GetValue(owner) : member.GetValue(owner), i + 1, value);
            if (field != null) field.SetValue(owner, inner);
            else member.SetValue(owner, inner);
            return owner;
        }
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
                if (state.wrapMode == WrapMode.Loop && state.length > 0) state.time = Mathf.Repeat(state.time, state.length);
                // A clip that ends is written at its end before it stops.
                foreach (CurveBinding binding in state.clip.curves) binding.Write(transform, Mathf.Clamp(state.time, 0, state.length));
                if (state.wrapMode != WrapMode.Loop && (state.time > state.length || state.time < 0)) StopState(state);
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
