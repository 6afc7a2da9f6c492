/*
 * Stands in for the Unity engine: Animator. A clip is art and is not here, so each state plays a
 * clip of the length the host registered (Host.RegisterClip) or a placeholder length; its
 * animation events are sent as messages to the object's scripts at their times, and the state
 * reports its normalized time, so that callers waiting for the end of an animation go on.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2,
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_length;
        internal float m_time;

        public float normalizedTime { get { return m_length > 0f ? m_time / m_length : 1f; } }
        public float length { get { return m_length; } }
        public bool IsName(string name) { return name == m_name; }
    }

    internal sealed class AnimationClipInfo
    {
        internal const float PLACEHOLDER_LENGTH = 0.5f;
        internal static readonly Dictionary<string, AnimationClipInfo> s_clips = new Dictionary<string, AnimationClipInfo>();

        internal float m_length;
        internal (float time, string function)[] m_events;

        internal static AnimationClipInfo For(string state)
        {
            if (state != null && s_clips.TryGetValue(state, out AnimationClipInfo clip))
            {
                return clip;
            }
            return new AnimationClipInfo { m_length = PLACEHOLDER_LENGTH, m_events = Array.Empty<(float, string)>() };
        }
    }

    public class Animator : Behaviour, ITicking
    {
        [SerializeField] float m_Speed = 1f;
        [SerializeField] AnimatorUpdateMode m_UpdateMode;
        string m_state;
        AnimationClipInfo m_clip;
        float m_time;
        float m_eventsUpTo = -1f;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_clip = AnimationClipInfo.For(stateName);
            m_time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * m_clip.m_length;
            m_eventsUpTo = m_time > 0f ? m_time : -1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClipInfo clip = m_clip ?? AnimationClipInfo.For(null);
            return new AnimatorStateInfo { m_name = m_state, m_length = clip.m_length, m_time = m_time };
        }

        void ITicking.Tick(float deltaTime, float unscaledDeltaTime)
        {
            if (!isActiveAndEnabled || !Engine.CanRun(gameObject))
            {
                return;
            }
            // Until something is played, the default state plays a placeholder clip.
            m_clip = m_clip ?? AnimationClipInfo.For(null);
            m_time += (m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDeltaTime : deltaTime) * m_Speed;
            AnimationClipInfo clip = m_clip;
            foreach ((float time, string function) in clip.m_events)
            {
                if (time > m_eventsUpTo && time <= m_time && m_clip == clip)
                {
                    foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
                    {
                        if (!behaviour.m_destroyed)
                        {
                            Messages.Send(behaviour, function);
                        }
                    }
                }
            }
            if (m_clip == clip)
            {
                m_eventsUpTo = m_time;
            }
        }
    }
}
