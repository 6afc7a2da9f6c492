/*
 * Keeps the number of the level the player is on and writes it to PlayerPrefs under LEVEL_KEY on
 * every change, so it survives restarts. Init reads it back, defaulting to 0.
 */
using UnityEngine;
using DradaVia.Utils;

namespace PrilaLia
{
	public class GameProgressManager : MonoSingleton<GameProgressManager>
	{
		#region Properties
		/// <summary>
		/// A static shortcut through Instance, so it reads the singleton's current value.
		/// </summary>
		public static int Level
		{
			get { return Instance.m_currentLevel; }
		}
		#endregion
		
		#region Variables
		private const string LEVEL_KEY = "CurrentLevel";
		private int m_currentLevel = 0;
		#endregion
		
		#region System functions
		// Called at start
		protected override void Init()
		{
			m_currentLevel = PlayerPrefs.GetInt( LEVEL_KEY, 0 );
		}
		#endregion

		#region Public functions
		/// <summary>
		/// Performs logic to increment the level the player is on
		/// </summary>
		public void LevelCompleted()
		{
			m_currentLevel++;
			PlayerPrefs.SetInt( LEVEL_KEY, m_currentLevel );
		}
		
		/// <summary>
		/// Force sets the game progress to a specific level
		/// </summary>
		/// <param name="level">Level to set progress to and reset player prefs</param>
		public void SetLevel( int level )
		{
			// No range check: any int, negatives included, is stored and saved as given.
			m_currentLevel = level;
			PlayerPrefs.SetInt( LEVEL_KEY, m_currentLevel );
		}
		#endregion
	}
}
