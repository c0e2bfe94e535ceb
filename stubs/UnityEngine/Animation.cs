// Stand-in for the Unity engine: Animator (state and parameters only) and AnimationCurve
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField]
        private List<string> m_EventStates = new List<string>();
        [SerializeField]
        private List<string> m_EventMethods = new List<string>();

        private Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        /// <summary>Host call (not Unity): playing `state` sends `methodName` to the object, like a clip event.</summary>
        public void AddStateEvent(string state, string methodName)
        {
            m_EventStates.Add(state);
            m_EventMethods.Add(methodName);
        }

        public void Play(string stateName)
        {
            Play(stateName, -1);
        }

        /// <summary>Events of the state fire at once, only while the animator is enabled and active.</summary>
        public void Play(string stateName, int layer)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            for (int i = 0; i < m_EventStates.Count; i++)
            {
                if (m_EventStates[i] == stateName)
                {
                    gameObject.SendMessage(m_EventMethods[i]);
                }
            }
        }

        private T Get<T>(string name)
        {
            object v;
            return m_Parameters.TryGetValue(name, out v) && v is T t ? t : default(T);
        }

        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetInteger(string name, int value) => m_Parameters[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        /// <summary>
        /// In this stub a trigger stays true until it is set again, since no transitions run; in
        /// Unity, a transition that uses a trigger resets it.
        /// </summary>
        public void SetTrigger(string name) => m_Parameters[name] = true;
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public int length => keys.Length;

        public Keyframe this[int index] => keys[index];

        /// <summary>Linear between keys (sorted by time), clamped outside them; 0 without keys.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1];
                    Keyframe b = keys[i];
                    float span = b.time - a.time;
                    // In this stub the value between two keys is a straight line between them,
                    // while Unity interpolates with each key's tangents (Hermite), so in-between
                    // values differ unless the tangents are linear.
                    return span > 0f ? a.value + (b.value - a.value) * (time - a.time) / span : b.value;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
