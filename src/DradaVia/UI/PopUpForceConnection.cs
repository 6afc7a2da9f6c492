/*
 * Adds nothing to PopUpBase, so all of its behaviour comes from the base popup.
 */
using UnityEngine;

namespace DradaVia.UI {
	public class PopUpForceConnection : PopUpBase
	{
	}
}
