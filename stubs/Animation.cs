// Stand-in for the Unity engine's legacy Animation: clips, states, clip events and the one curve the
// scene needs (local x). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default, Once, Loop }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationCurve
    {
        float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };

        internal float Evaluate(float time) =>
            valueStart + (valueEnd - valueStart) * Math.Clamp((time - timeStart) / (timeEnd - timeStart), 0, 1);
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
        internal List<AnimationEvent> events = new List<AnimationEvent>();
        internal AnimationCurve localX;

        public void AddEvent(AnimationEvent evt) => events.Add(evt);

        // The scene's only curve is the object's "localPosition.x".
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => localX = curve;
    }

    public class AnimationState
    {
        internal AnimationClip clip;
        internal bool playing;
        public float speed = 1, time;
        public float length => clip.length;

        internal AnimationState Copy() => (AnimationState)MemberwiseClone();
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;

        public AnimationState this[string name] => states[name];

        public void AddClip(AnimationClip clip, string newName) => states[newName] = new AnimationState { clip = clip };

        public bool IsPlaying(string name) => states.TryGetValue(name, out var state) && state.playing;

        // Plays the state from its own time and speed; the others stop and rewind.
        public void Play(string animation)
        {
            foreach (var state in states.Values.Where(s => s != states[animation]))
                (state.playing, state.time) = (false, 0);
            // A name that was never added throws here, where Unity's Play returns false.
            states[animation].playing = true;
        }

        internal override void Begin()
        {
            if (playAutomatically && clip != null)
            {
                states.TryAdd(clip.name, new AnimationState { clip = clip });
                Play(clip.name);
            }
        }

        internal override Component Clone()
        {
            var copy = (Animation)base.Clone();
            copy.states = states.ToDictionary(p => p.Key, p => p.Value.Copy());
            return copy;
        }

        internal void Tick()
        {
            foreach (var state in states.Values.Where(s => s.playing).ToArray())
            {
                float old = state.time;
                state.time = Math.Clamp(old + Time.deltaTime * state.speed, 0, state.length);
                bool end = state.speed < 0 ? state.time <= 0 : state.time >= state.length - 1e-4f;
                if (end && state.speed > 0)
                    state.time = state.length;
                if (state.clip.localX != null)
                    transform.localPosition = new Vector3(state.clip.localX.Evaluate(state.time), transform.localPosition.y, transform.localPosition.z);
                foreach (var evt in state.clip.events.Where(e => old < e.time && e.time <= state.time))
                    Engine.Send(gameObject, evt.functionName);
                if (end && state.clip.wrapMode == WrapMode.Loop)
                    state.time = state.speed < 0 ? state.length : 0;
                else if (end)
                    (state.playing, state.time) = (false, 0);
            }
        }
    }
}
