/*
 * Shows or hides a tutorial hand in response to events. It starts hidden, appears when a level
 * transition finishes or when ShowFTUEHand asks for it, and hides on any touch input.
 */
using UnityEngine;
using PrilaLia;
using DradaVia.UI;

public class FTUEHand : MonoBehaviour
{
	/// <summary>
	/// Handlers are added here and removed only in OnDestroy, so they still run while the object is
	/// inactive; the SetActive(false) below relies on this.
	/// </summary>
	void Awake() {
		TouchArea.Input += TouchArea_Input;
		GameplayEvents.ShowFTUEHand += ShowFTUEHand;
		GameplayEvents.LevelTransitionFinished += LevelTransitionFinished;

		// hide this hand until it is shown
		gameObject.SetActive(false);
	}

	void LevelTransitionFinished() {
		gameObject.SetActive(true);
	}

	void ShowFTUEHand(bool show) {
		gameObject.SetActive(show);
	}

	void TouchArea_Input(TouchArea.PressType press) {
		gameObject.SetActive(false);
	}

	private void OnDestroy() {
		TouchArea.Input -= TouchArea_Input;
		GameplayEvents.ShowFTUEHand -= ShowFTUEHand;
		GameplayEvents.LevelTransitionFinished -= LevelTransitionFinished;
	}

}
