// Stand-in for the Unity engine: Animation, AnimationState, AnimationClip, AnimationCurve and Animator (animations advance in game time; the animator keeps its parameters and the state its transitions reach).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] private float _length = 1f;

        public float length
        {
            get { return _length; }
            set { _length = value; }
        }
    }

    // A playing state advances its time by speed in game time, held at its length at the end.
    public class AnimationState
    {
        private float _time, _stamp, _speed = 1f;
        private float _length = 1f;
        internal bool playing;
        internal string name;

        public bool enabled { get; set; }

        public float length
        {
            get { return _length; }
            set { _length = value; }
        }

        public float speed
        {
            get { return _speed; }
            set
            {
                Rebase();
                _speed = value;
            }
        }

        public float normalizedSpeed
        {
            get { return _speed / length; }
            set { speed = value * length; }
        }

        public float time
        {
            get { return playing && enabled ? Mathf.Min(_time + (Time.time - _stamp) * _speed, length) : _time; }
            set
            {
                _time = value;
                _stamp = Time.time;
            }
        }

        internal void Rebase()
        {
            time = time;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> _states = new List<AnimationState>();

        // A state is made on first use of its name.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s = _states.Find(x => x.name == name);
                // Unity's indexer gives null for a name that has no state, where this one adds a
                // state.
                if (s == null)
                {
                    s = new AnimationState { name = name };
                    _states.Add(s);
                }
                return s;
            }
        }

        // Plays the enabled states, or the first one.
        public bool Play()
        {
            if (_states.Count > 0 && !_states.Exists(x => x.enabled))
            {
                _states[0].enabled = true;
            }
            foreach (AnimationState s in _states)
            {
                if (s.enabled)
                {
                    s.Rebase();
                    s.playing = true;
                }
            }
            return true;
        }

        public bool Play(string animation)
        {
            foreach (AnimationState s in _states)
            {
                s.enabled = false;
                s.playing = false;
            }
            AnimationState st = this[animation];
            st.enabled = true;
            st.time = 0f;
            st.playing = true;
            // Returns true even for a name with no clip; Unity returns false when it cannot play.
            return true;
        }

        public void CrossFade(string animation, float fadeLength)
        {
            // fadeLength is ignored and the switch is instant, while Unity blends the states over
            // that time.
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in _states)
            {
                s.playing = false;
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in _states)
            {
                s.time = 0f;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _states.ToArray().GetEnumerator();
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) : this()
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }
        internal float value { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys ?? new Keyframe[0];
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])_keys.Clone(); }
            set { _keys = value ?? new Keyframe[0]; }
        }

        public int length
        {
            get { return _keys.Length; }
        }

        public Keyframe this[int index]
        {
            get { return _keys[index]; }
        }

        // Linear between keys, held flat before the first and after the last.
        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            for (int i = 1; i < _keys.Length; i++)
            {
                Keyframe a = _keys[i - 1], b = _keys[i];
                if (time <= b.time)
                {
                    // Straight lines between keys, where Unity interpolates along each key's
                    // tangents, so curved values differ.
                    return b.time > a.time ? Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
                }
            }
            return _keys[_keys.Length - 1].value;
        }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private readonly Dictionary<int, int> _transitions = new Dictionary<int, int>();
        private int _state;

        // FNV-1a: the same name always gives the same number.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
            {
                h ^= c;
                h *= 16777619;
            }
            return (int)h;
        }

        // What the controller asset would hold: setting the bool parameter moves to the state.
        public void AddTransition(string boolParameter, string stateName)
        {
            _transitions[StringToHash(boolParameter)] = StringToHash(stateName);
        }

        public void SetBool(int id, bool value)
        {
            _parameters[id] = value;
            int state;
            // The state changes at once, where Unity's animator takes the transition in a later
            // update.
            if (value && _transitions.TryGetValue(id, out state))
            {
                _state = state;
            }
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public bool GetBool(int id)
        {
            object v;
            return _parameters.TryGetValue(id, out v) && v is bool && (bool)v;
        }

        public void SetFloat(int id, float value)
        {
            _parameters[id] = value;
        }

        public void SetInteger(int id, int value)
        {
            _parameters[id] = value;
        }

        /// <summary>
        /// Does nothing; Unity changes how much the layer counts.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { nameHash = layerIndex == 0 ? _state : 0 };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            // Gives the current state, where Unity gives an empty info (hash 0) when no transition
            // is under way.
            return GetCurrentAnimatorStateInfo(layerIndex);
        }
    }
}
