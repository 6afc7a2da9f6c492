/*
 * What the framework's own UI needs from the project: the prefab of the popup that asks the player
 * to connect before playing.
 */
using UnityEngine;

namespace DradaVia.UI {
	public static class CoreUI {

		public interface IDelegate {
			GameObject GetForceConnectionPopUp();
		}
	}
}
