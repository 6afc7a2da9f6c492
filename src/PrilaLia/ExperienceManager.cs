/*
 * A singleton front for the Experience component on the same GameObject. It forwards XP, raises
 * static events and, when m_saveBetweenBoots is set, keeps level and XP in PlayerPrefs. Init
 * restores the saved values into Experience. Each GiveXP sends LevelUp first if a level was
 * gained, then XPChanged with normalized progress, then saves.
 */
using UnityEngine;
using DradaVia.Utils;

namespace PrilaLia
{
    [RequireComponent( typeof( Experience ) )]
    public class ExperienceManager : MonoSingleton<ExperienceManager>
    {
        #region Delegates
        public delegate void FloatDelegate( float floatValue );
        public delegate void IntDelegate( int integer );
        #endregion

        #region Variables
        // The keys used for saving the data to the devices
        public const string CURRENT_XP    = "current_xp";
        public const string CURRENT_LEVEL = "current_level";

        /// <summary>
        /// Static, so listeners subscribe without an instance; the Send methods check for null, so
        /// sending with no listeners does nothing.
        /// </summary>
        public static FloatDelegate XPChanged;
        public static IntDelegate LevelUp;

        // Should the class save between boots?
        [SerializeField]
        private bool m_saveBetweenBoots = false;

        // A reference to the experience class.
        private Experience m_xp;
        #endregion

        #region Event functions
        /// <summary>
        /// Sends an XPChanged event with normalized value
        /// </summary>
        /// <param name="normalizedValue"> The normalized xp value </param>
        public static void SendXPChangedEvent( float normalizedValue )
        {
            if ( XPChanged != null )
            {
                XPChanged( normalizedValue );
            }
        }

        /// <summary>
        /// Sends a level up event with the new level
        /// </summary>
        /// <param name="newValue"> The new level </param>
        public static void SendLevelUpEvent( int newValue )
        {
            if ( LevelUp != null )
            {
                LevelUp( newValue );
            }
        }
        #endregion

        #region Properties
        public int Level
        {
            get             { return m_xp.Level; }
        }

        public float CurrentXPNormalized
        {
            get             { return m_xp.CurrentXPNormalized; }
        }

        public int CurrentXP
        {
            get          { return m_xp.CurrentXP; }
        }

        public int MaxLevel
        {
            get          { return m_xp.MaxLevel; }
        }
        #endregion

        #region System functions
        // Called when the class is created
        protected override void Init()
        {
            m_xp = GetComponent<Experience>();

            // Without saving, Experience keeps the level 0 and 0 XP set in its own Awake.
            if ( m_saveBetweenBoots )
            {
                int level = PlayerPrefs.GetInt( CURRENT_LEVEL , 0 );
                int currentXP = PlayerPrefs.GetInt( CURRENT_XP , 0 );

                m_xp.Init( level , currentXP );
            }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Gives xp to the experience class
        /// </summary>
        /// <param name="xp"> The amount of XP you would like to add </param>
        public void GiveXP( int xp )
        {
            if ( m_xp.GiveXP( xp ) )
            {
                SendLevelUpEvent( m_xp.Level );

                // The level is written only when it changes, while XP is written on every call.
                if ( m_saveBetweenBoots )
                {
                    PlayerPrefs.SetInt( CURRENT_LEVEL , m_xp.Level );
                }
            }

            // Sent on every call, with or without a level-up.
            SendXPChangedEvent( m_xp.CurrentXPNormalized );

            if ( m_saveBetweenBoots )
            {
                PlayerPrefs.SetInt( CURRENT_XP , m_xp.CurrentXP );
            }
        }
        #endregion
    }
}
