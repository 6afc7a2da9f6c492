/*
 * Base of the framework's screens; a screen of the game's UI.Screen kind.
 */
namespace DradaVia.UI {
	public class Screen : global::UI.Screen {
	}
}
