/*
 * A debug page with no buttons and one example text line. It overrides AddTextStringsToList
 * without calling the base, so the base version and player lines are not shown here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxnoZo.DebugMenu
{
	public class EvrarioDebugPage : EllavioDebugPage
	{
		#region Overrides
		protected override void AddFunctionButtonsToList()
		{
		}

		protected override void AddTextStringsToList()
		{
			m_debugText.Add( new IxnoZo.DebugMenu.EllavioDebugMenu.DebugTextConfig( "Evrario debug: Example text" , Color.black , 14 , TextAnchor.MiddleCenter ) );
		}
		#endregion
	}
}
