/*
 * Stands in for the Unity engine: the video player. A video is art as well: it is not decoded.
 * Prepare takes a frame, and the video then plays a placeholder length of frames, as an
 * animation clip does, so that callers waiting for its end go on.
 */
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1,
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
    }

    public class VideoPlayer : Behaviour, ITicking
    {
        const float FRAME_RATE = 30f;
        const float PLACEHOLDER_LENGTH = 0.5f;

        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] VideoSource m_Source;
        [SerializeField] string m_Url = "";
        [SerializeField] VideoAudioOutputMode m_AudioOutputMode = VideoAudioOutputMode.AudioSource;
        bool m_preparing;
        bool m_prepared;
        bool m_playing;
        float m_time;
        RenderTexture m_texture;

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public VideoSource source { get { return m_Source; } set { m_Source = value; } }
        public string url { get { return m_Url; } set { m_Url = value; m_prepared = false; } }
        public VideoAudioOutputMode audioOutputMode { get { return m_AudioOutputMode; } set { m_AudioOutputMode = value; } }
        public bool isPrepared { get { return m_prepared; } }
        public bool isPlaying { get { return m_playing; } }
        public Texture texture { get { return m_texture; } }
        public ulong frameCount { get { return m_prepared ? (ulong)(PLACEHOLDER_LENGTH * FRAME_RATE) : 0; } }
        public long frame { get { return m_prepared ? (long)(m_time * FRAME_RATE) : -1; } }

        /// <summary>
        /// Both audio methods are empty, so no track is enabled or routed, unlike Unity.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
        }

        /// <summary>
        /// Only the url is looked at, whatever the source, while in Unity a player whose source is
        /// a video clip prepares from its clip.
        /// </summary>
        public void Prepare()
        {
            m_preparing = !string.IsNullOrEmpty(m_Url);
        }

        public void Play()
        {
            if (!m_prepared)
            {
                Prepare();
            }
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
            m_preparing = false;
            m_prepared = false;
            m_time = 0f;
        }

        void ITicking.Tick(float deltaTime, float unscaledDeltaTime)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            if (m_preparing)
            {
                m_preparing = false;
                m_prepared = true;
                m_texture = new RenderTexture(0, 0, 0);
            }
            else if (m_playing && m_prepared)
            {
                m_time += deltaTime;
                if (m_time >= PLACEHOLDER_LENGTH)
                {
                    m_playing = false;
                    m_time = PLACEHOLDER_LENGTH;
                }
            }
        }
    }
}
