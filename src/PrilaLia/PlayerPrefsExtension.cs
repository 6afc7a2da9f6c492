/*
 * Adds long and bool values on top of PlayerPrefs. Longs are stored as decimal strings, and bools
 * as the ints 1 and 0.
 */
using UnityEngine;

namespace PrilaLia
{
	public static class PlayerPrefsExtension
	{
		public static long GetLong( string key, long defaultValue = 0 )
		{
			string strVal = PlayerPrefs.GetString( key, null );
			long persistingLongValue = defaultValue;
			if ( !string.IsNullOrEmpty( strVal ) )
			{
				// If the text fails to parse, TryParse writes 0, so defaultValue survives only
				// when the key is missing or empty.
				long.TryParse( strVal, out persistingLongValue );
			}

			return persistingLongValue;
		}

		public static void SetLong( string key, long value )
		{
			string strVal = value.ToString();
			PlayerPrefs.SetString( key, strVal );
		}


		public static void SetBool( string key, bool value )
		{
			var boolValue = value == true ? 1 : 0;
			PlayerPrefs.SetInt( key, boolValue );
		}


		public static bool GetBool( string key, bool defaultValue = false )
		{
			var boolValue = defaultValue == true ? 1 : 0;
			var retVal = PlayerPrefs.GetInt( key, boolValue );
			// Any stored int other than 1 reads as false.
			return retVal == 1 ? true : false;
		}
	}
}
