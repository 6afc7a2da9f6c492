/*
 * A debug page with one button that flips the static s_buttonVisible flag and relabels itself to
 * match. The button is created directly in AddFunctionButtonsToList instead of being queued in the
 * list, so the page keeps a reference for relabelling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxnoZo.DebugMenu
{
	public class DebugMenuDebugPage : EllavioDebugPage
	{
		#region Variables
		/// <summary>
		/// Static, so one flag is shared by every page instance and can be read from elsewhere;
		/// starts true.
		/// </summary>
		public static bool s_buttonVisible = true;

		private EllavioDebugButton m_buttonVisibleButton = null;
		#endregion

		#region Overrides
		protected override void AddFunctionButtonsToList()
		{
			m_buttonVisibleButton = CreateButton( new EllavioDebugMenu.DebugButtonConfig( "Button is visible" , SetButtonVisible , Color.white , Color.black ) );
		}

		protected override void AddTextStringsToList() { }
		#endregion

		#region Private functions
		private void SetButtonVisible()
		{
			s_buttonVisible = !s_buttonVisible;
			m_buttonVisibleButton.SetButtonText( s_buttonVisible ? "Button visible" : "Button invisible" );
		}
		#endregion
	}
}
