// Stand-in for UnityEngine's Animator, RuntimeAnimatorController, AnimationCurve and Keyframe (parameters held, no animation played).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public sealed class Animator : Behaviour
    {
        private Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private HashSet<int> _triggers = new HashSet<int>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        /// <summary>
        /// speed is only stored, since nothing animates here.
        /// </summary>
        public float speed { get; set; } = 1f;

        // The state last asked for by Play.
        public string currentState { get; private set; }

        public static int StringToHash(string name)
        {
            // A stable hash (Unity uses CRC32 of the name).
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value)
        {
            _parameters[id] = value;
        }

        public bool GetBool(string name) => _parameters.TryGetValue(StringToHash(name), out var value) && (bool)value;

        public void SetInteger(int id, int value)
        {
            _parameters[id] = value;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            _triggers.Add(id);
        }

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void ResetTrigger(int id)
        {
            _triggers.Remove(id);
        }

        // Whether a trigger is set and not yet consumed (no state machine consumes them here).
        public bool IsTriggerSet(string name) => _triggers.Contains(StringToHash(name));

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        /// <summary>
        /// Only the state name is recorded; layer and normalizedTime are ignored and nothing plays,
        /// whereas Unity's Animator starts that state on the given layer at that time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentState = stateName;
        }
    }

    /// <summary>
    /// Unlike Unity's Keyframe, which also carries tangents and weights, this one holds only time
    /// and value.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        private float _time;
        private float _value;

        public Keyframe(float time, float value)
        {
            _time = time;
            _value = value;
        }

        public float time
        {
            get => _time;
            set => _time = value;
        }

        public float value
        {
            get => _value;
            set => _value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => _keys.ToArray();
            set => _keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList();
        }

        public int length => _keys.Count;

        public int MoveKey(int index, Keyframe key)
        {
            _keys.RemoveAt(index);
            _keys.Add(key);
            _keys = _keys.OrderBy(k => k.time).ToList();
            return _keys.IndexOf(key);
        }

        // Keys made from (time, value) have flat tangents: Hermite with zero tangents between keys.
        public float Evaluate(float time)
        {
            if (_keys.Count == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            for (int i = 1; i < _keys.Count; i++)
            {
                var a = _keys[i - 1];
                var b = _keys[i];
                if (time <= b.time)
                {
                    float s = (time - a.time) / (b.time - a.time);
                    return a.value + (b.value - a.value) * (3f * s * s - 2f * s * s * s);
                }
            }
            return _keys[_keys.Count - 1].value;
        }
    }
}
