/*
 * A single button in the debug menu. A template is cloned, and Config copies a DebugButtonConfig's
 * label and colours onto it and routes clicks to the config's callback. Config must run before any
 * click, because the click handler reads the stored config.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxnoZo.DebugMenu
{
	public class EllavioDebugButton : MonoBehaviour
	{
		#region Variables
		[SerializeField]
		private Text m_buttonDesc = null;

		[SerializeField]
		private Button m_button = null;

		[SerializeField]
		private Image m_buttonImage = null;

		/// <summary>
		/// Set by Config and kept so that each click can reach m_callBack.
		/// </summary>
		private EllavioDebugMenu.DebugButtonConfig m_config = null;
		#endregion

		#region Public functions
		/// <summary>
		/// Config the button with some data
		/// </summary>
		/// <param name="settings"> The settings that will be passed in. </param>
		public void Config( EllavioDebugMenu.DebugButtonConfig settings )
		{
			m_config = settings;

			m_button.onClick.AddListener( OnButtonClicked );
			m_buttonDesc.text = settings.m_buttonDesc;
			m_buttonImage.color = settings.m_buttonColour;
			m_buttonDesc.color = settings.m_textColour;
		}

		// Called when the button is clicked
		private void OnButtonClicked()
		{
			m_config.m_callBack();
		}

		/// <summary>
		/// Changes the text of the button
		/// </summary>
		/// <param name="text"> The new text value </param>
		public void SetButtonText( string text )
		{
			// Only the visible label changes; m_config keeps its original text.
			m_buttonDesc.text = text;
		}
		#endregion
	}
}
