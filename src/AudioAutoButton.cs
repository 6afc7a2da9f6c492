/*
 * Plays the shared auto-button sound on each left mouse press while a Selectable UI object is
 * selected, unless SFX are off, no sound is assigned, or the object carries the opt-out tag.
 */
using DradaVia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AudioAutoButton : MonoBehaviour
{
	private static string DONT_TRIGGER_AUTO_SOUND_TAG = "DontTriggerAutoButtonSound";

	/// <summary>
	/// LateUpdate runs after every Update, so the EventSystem has already handled this frame's
	/// press and updated the selected object.
	/// </summary>
	private void LateUpdate()
	{
		if (!Umbrella.Instance.Audio.SFXEnabled || Umbrella.Instance.Audio.AudioSoundList.AutoButton == null || !Input.GetMouseButtonDown(0))
		{
			return;
		}
		GameObject selectedObject = EventSystem.current.currentSelectedGameObject;
		if (selectedObject == null || selectedObject.GetComponent<Selectable>() == null || selectedObject.CompareTag(DONT_TRIGGER_AUTO_SOUND_TAG))
		{
			return;
		}
		Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.AutoButton, 1f, 2, 1f);
	}
}
