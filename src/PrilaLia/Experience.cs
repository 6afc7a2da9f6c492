/*
 * Tracks a level and an XP amount against the thresholds in an ExpData asset. Init sets both and
 * looks up the current and previous targets; GiveXP adds XP, moves up at most one level per call
 * and reports whether it did. In accumulative mode XP keeps growing, and progress is measured
 * between the previous and current targets. Otherwise each level-up subtracts the target, and
 * progress is measured from zero.
 */
using UnityEngine;

namespace PrilaLia
{
    public class Experience : MonoBehaviour
    {
        #region Variables
        // The data that holds the required levels
        [SerializeField]
        private ExpData m_xpData;

        // Checks if the experience has initialized
        private bool m_initialized = false;

        // The current level
        private int m_level;

        // The current xp amount
        private int m_currentXP;

        // The xp amount to get to the next level
        private int m_currentXPTarget;

        // The xp target of the previous level. Effects the normalized score.
        private int m_lastXPTarget;

        // The max level possible
        private int m_maxLevel;

        // Should the xp carry over between levels or reset?
        [SerializeField]
        private bool m_accumulativeXP = true;
        #endregion

        #region Properties
        public int Level
        {
            get              { return m_level; }
        }

        public float CurrentXPNormalized
        {
            get
            {
                // Example with targets 100, 250 and 500 after GiveXP(120) from level 0.
                // Accumulative gives (120 - 100) / (250 - 100) ≈ 0.13; non-accumulative leaves 20
                // XP and gives 20 / 250 = 0.08.
                if ( m_accumulativeXP )
                {
                    return (float) ( m_currentXP - m_lastXPTarget ) / ( m_currentXPTarget - m_lastXPTarget );
                }

                return (float) m_currentXP / m_currentXPTarget;
            }
        }

        public int CurrentXP
        {
            get          { return m_currentXP; }
        }
        public int MaxLevel
        {
            get          { return m_maxLevel; }
        }
        #endregion

        #region System functions
        // Called when the class wakes up
        public void Awake()
        {
            // Skips the default start at level 0 with 0 XP when Init has already been called, so
            // earlier values are not overwritten.
            if ( !m_initialized )
            {
                Init( 0 , 0 );
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Initializes the class variables with some predetermined states
        /// </summary>
        /// <param name="level"> The player level </param>
        /// <param name="currentXP"> The current player XP </param>
        public void Init( int level , int currentXP )
        {
            m_level = level;
            m_currentXP = currentXP;
            m_maxLevel = m_xpData.levelData.Length;
            // level must be a valid index into levelData; the previous entry's target becomes the
            // lower bound for normalized progress, or 0 at level 0.
            m_currentXPTarget = m_xpData.levelData[m_level].nextLevelXP;
            m_lastXPTarget = 0;

            if ( m_level > 0 )
            {
                m_lastXPTarget = m_xpData.levelData[m_level - 1].nextLevelXP;
            }

            m_initialized = true;
        }

        /// <summary>
        /// Returns true if you have levelled up. false if you haven't.
        /// </summary>
        /// <param name="xp"> The amount of XP you would like to give to the class </param>
        /// <returns> Returns true if you have levelled up. false if you haven't. </returns>
        public bool GiveXP( int xp )
        {
            bool levelledUp = false;

            // The last entry is the top level, so no XP is given and no level-up reported there.
            if ( m_level < m_maxLevel - 1 )
            {
                m_currentXP += xp;

                // Only one level is gained per call, even if the added XP passes several targets;
                // the extra stays in m_currentXP.
                if ( m_currentXP >= m_currentXPTarget )
                {
                    levelledUp = true;

                    if ( !m_accumulativeXP )
                    {
                        m_currentXP -= m_currentXPTarget;
                    }

                    m_level++;

                    // Keeps the level within levelData.
                    if ( m_level >= m_xpData.levelData.Length )
                    {
                        m_level = m_xpData.levelData.Length - 1;
                    }

                    m_lastXPTarget = m_currentXPTarget;

                    m_currentXPTarget = m_xpData.levelData[m_level].nextLevelXP;
                }
            }
            return levelledUp;
        }
        #endregion
    }
}
