/*
 * A text line in the debug menu, cloned from a template and styled in one Config call from a
 * DebugTextConfig's string, colour, font size and alignment.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxnoZo.DebugMenu
{
	public class EllavioDebugText : MonoBehaviour
	{
		#region Variables
		[SerializeField]
		private Text m_text = null;
		#endregion

		#region Public functions
		/// <summary>
		/// Config the text with some data
		/// </summary>
		/// <param name="settings"> The settings that will be passed in. </param>
		public void Config( EllavioDebugMenu.DebugTextConfig settings )
		{
			m_text.text = settings.m_textString;
			m_text.color = settings.m_colour;
			m_text.fontSize = settings.m_fontSize;
			m_text.alignment = settings.m_alignment;
		}
		#endregion
	}
}
