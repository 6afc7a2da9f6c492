/*
 * A debug page with no overrides, so it shows the same base version and player lines as the Core
 * page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxnoZo.DebugMenu
{
	public class AdsDebugPage : EllavioDebugPage
	{
	}
}
