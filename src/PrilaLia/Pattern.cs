/*
 * Plays the PatternMovement components on this GameObject one after another, in the order
 * GetComponents returns them. Each movement's completion callback returns leftover time, which
 * becomes the next movement's start offset, so timing carries across the chain. At the end, the
 * sequence restarts at the first movement or, with m_pingpong, runs back in reverse and then
 * forward again. m_timeOffset also lets the pattern start part way in.
 */
using UnityEngine;

namespace PrilaLia
{
    public class Pattern : MonoBehaviour
    {
        #region Variables
        // All of the movements that a pattern has to complete
        private PatternMovement[] m_movements;

        // Do we need to do this backwards?
        private bool              m_backWards;

        // The current movement we are on
        private int               m_current = -1;

        // The time offset to keep everything in time with the music
        [SerializeField]
        private float             m_timeOffset = 0;

        // Should the movement ping pong back on itself?
        [SerializeField]
        private bool              m_pingpong = false;

        // The speed multiplier to allow some tweaking
        [SerializeField]
        private float             m_speedMultiplier = 1f;

        // Should the pattern play on start?
        [SerializeField]
        private bool              m_playOnStart = true;
        #endregion

        #region System functions
        // Called when the script awakens
        private void Awake()
        {
            // Collected in Awake so the array exists before Start or an editor call to
            // PlayPattern.
            m_movements = GetComponents<PatternMovement>();
        }

        // Called on first frame
        private void Start()
        {
            if ( m_playOnStart )
            {
                PlayNext();
            }
        }

        /// <summary>
        /// Called from custom editor class, used to play the patterns back in editor
        /// </summary>
        public void PlayPattern()
        {
            PlayNext();
        }

        /// <summary>
        /// Called from custom editor to stop the patterns from playing.
        /// </summary>
        public void StopPattern()
        {
            if ( m_current >= 0 )
            {
                m_movements[m_current].Stop( false );
            }
        }
        #endregion

        #region Private functions
        // Plays the next movement in the pattern
        private void PlayNext()
        {
            // Starting from -1, the first forward call moves to index 0.
            m_current += !m_backWards ? 1 : -1;

            if ( m_backWards )
            {
                if ( m_current < 0 )
                {
                    m_current = 0;
                    m_backWards = false;
                }

                Play();
            }
            else
            {
                // Past the end: with ping-pong the last movement is replayed backwards, otherwise
                // playback wraps to index 0.
                if ( m_current >= m_movements.Length )
                {
                    if ( m_pingpong )
                    {
                        m_backWards = true;
                        m_current = m_movements.Length - 1;
                    }
                    else
                    {
                        m_current = 0;
                    }
                }

                Play();
            }
        }

        // Plays the movement based on the current index
        private void Play()
        {
            // Moving forward, a negative offset borrows from the current movement: its duration is
            // added and the index stepped back, so PlayNext returns to the same movement. For
            // example, -0.3 on a 1-second movement becomes 0.7.
            if ( m_timeOffset < 0 )
            {
                m_timeOffset += m_movements[m_current].Duration;
                m_current--;

                PlayNext();
            }
            else if ( m_timeOffset >= m_movements[m_current].Duration )
            {
                m_timeOffset -= m_movements[m_current].Duration;

                PlayNext();
            }
            else
            {
                if ( m_backWards )
                {
                    // The residual time from the callback becomes the next movement's offset
                    // before stepping on.
                    m_movements[m_current].PlayBackwards( ( float residualTime ) => 
                    {
                        m_timeOffset = residualTime;
                        PlayNext();
                    }, m_timeOffset, m_speedMultiplier );
                }
                else
                {
                    m_movements[m_current].Play( ( float residualTime ) => 
                    {
                        m_timeOffset = residualTime;
                        PlayNext();
                    }, m_timeOffset, m_speedMultiplier );
                }
            }
        }
        #endregion
    }
}
