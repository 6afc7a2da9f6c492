/*
 * The settings popup: its sound button turns the sound effects on or off.
 */
namespace DradaVia.UI {
	public class PopUpSettings : PopUpBase {

		public void OnSoundPressed() {
			Umbrella.Instance.Audio.SFXEnabled = !Umbrella.Instance.Audio.SFXEnabled;
		}
	}
}
