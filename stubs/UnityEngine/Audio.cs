/*
 * Stands in for the Unity engine: audio clips and sources. Nothing is heard; a source plays its
 * clip for the clip's length (in real time, as audio ignores Time.timeScale) and then stops.
 */
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_length;

        public float length { get { return m_length; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour, ITicking
    {
        const float SAMPLE_RATE = 44100f;

        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        bool m_playing;
        float m_time;
        float m_oneShotLeft;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return m_playing || m_oneShotLeft > 0f; } }

        // delay is in samples at 44.1 kHz: the clip starts that much later.
        public void Play(ulong delay)
        {
            m_playing = m_Clip != null;
            m_time = -(float)delay / SAMPLE_RATE;
        }

        public void Play()
        {
            Play(0);
        }

        public void Stop()
        {
            m_playing = false;
            m_oneShotLeft = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                m_oneShotLeft = Math.Max(m_oneShotLeft, clip.length / Math.Abs(m_Pitch));
            }
        }

        void ITicking.Tick(float deltaTime, float unscaledDeltaTime)
        {
            // A disabled or inactive source here only stops its clock and carries on from the same
            // time when enabled again; Unity stops the sound when the source is disabled.
            if (!isActiveAndEnabled)
            {
                return;
            }
            m_oneShotLeft = Math.Max(0f, m_oneShotLeft - unscaledDeltaTime);
            if (m_playing)
            {
                m_time += unscaledDeltaTime * Math.Abs(m_Pitch);
                if (m_time >= m_Clip.length && !m_Loop)
                {
                    m_playing = false;
                }
            }
        }
    }
}
