/*
 * Wraps a UI InputField for the debug menu. Config fills in the default text and content type, and
 * each finished edit is handed to the config's m_onEndEdit callback with the entered string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxnoZo.DebugMenu
{
	public class EllavioDebugInputField : MonoBehaviour
	{
		#region Variables
		[SerializeField]
		private InputField m_inputField = null;

		private EllavioDebugMenu.DebugInputFieldConfig m_config = null;
		#endregion

		#region Public functions
		/// <summary>
		/// Config the input field with some data
		/// </summary>
		/// <param name="settings"> The settings that will be passed in. </param>
		public void Config( EllavioDebugMenu.DebugInputFieldConfig settings )
		{
			m_config = settings;
			m_inputField.text = settings.m_defaultText;
			m_inputField.contentType = settings.m_contentType;
			m_inputField.onEndEdit.AddListener( OnEndEdit );
		}

		/// <summary>
		/// Runs when editing ends and passes the final text on unchanged.
		/// </summary>
		private void OnEndEdit( string value )
		{
			m_config.m_onEndEdit( value );
		}
		#endregion
	}
}
