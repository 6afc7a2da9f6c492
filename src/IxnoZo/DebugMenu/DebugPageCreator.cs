/*
 * On its first frame, registers each debug page type with a title on the EllavioDebugMenu of the
 * same GameObject; nothing is added if that component is missing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxnoZo.DebugMenu
{
	public class DebugPageCreator : MonoBehaviour
	{
		#region System functions
		// Called on the first frame
		protected void Start()
		{
			EllavioDebugMenu ellavioDebugMenu = GetComponent<EllavioDebugMenu>();

			if ( ellavioDebugMenu != null )
			{
				ellavioDebugMenu.AddPage<EllavioDebugPage>( "Core" );
				ellavioDebugMenu.AddPage<EvrarioDebugPage>( "Evrario" );
				ellavioDebugMenu.AddPage<AdsDebugPage>( "Ads" );
				ellavioDebugMenu.AddPage<DebugMenuDebugPage>( "Debug Menu" );
			}
		}
		#endregion
	}
}
