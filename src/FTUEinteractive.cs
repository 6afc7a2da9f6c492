/*
 * Drives an interactive tutorial prompt that switches between a drag-to-aim swipe hint and a
 * tap-to-shoot touch hint. Each hint sets localised text, plays a hand animation and plays the
 * text's In animation. The AimingPerson event picks the hint, and completing the level hides the
 * prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using DradaVia.UI;

using DradaVia;

public class FTUEinteractive : MonoBehaviour
{

	[SerializeField] private Text m_text;
	[SerializeField] private UIAnimator m_animator;
	[SerializeField] private UIAnimator m_textAnimator;

	private const string ANIM_FTUEHANDSWIPE = "FTUEHandSwipe";
	private const string ANIM_FTUEHANDTOUCH = "FTUEHandTouch";
	private const string ANIM_IN = "In";
	private const string ANIM_IDLE = "Idle";
	private const string ANIM_OUT = "Out";

	private void Awake()
	{
		GameplayEvents.AimingPerson += GameplayEvents_AimingPerson;
		GameplayEvents.LevelComplete += GameplayEvents_LevelComplete;
	}


	/// <summary>
	/// Handlers are added in Awake, which runs once, so after the object is disabled it stops
	/// receiving these events even if it is enabled again.
	/// </summary>
	private void OnDisable()
	{
		GameplayEvents.AimingPerson -= GameplayEvents_AimingPerson;
		GameplayEvents.LevelComplete -= GameplayEvents_LevelComplete;
	}


	/// <summary>
	/// The prompt always opens on the aiming hint before any aiming event arrives.
	/// </summary>
	void Start()
	{
		MoveToAim();
	}

	void MoveToAim()
	{
		m_text.text = Umbrella.Instance.Localisation.GetLocalisedString("Tutorial.DragToAim");
		m_animator.PlayAnimation(ANIM_FTUEHANDSWIPE, null, 0, false);
		m_textAnimator.PlayAnimation(ANIM_IN, null, 0, false);
	}

	void TapToShoot()
	{
		m_text.text = Umbrella.Instance.Localisation.GetLocalisedString("Tutorial.TapToShoot");
		m_animator.PlayAnimation(ANIM_FTUEHANDTOUCH, null, 0, false);
		m_textAnimator.PlayAnimation(ANIM_IN, null, 0, false);
	}

	void GameplayEvents_LevelComplete()
    {
		gameObject.SetActive(false);
	}

	void GameplayEvents_AimingPerson(bool aiming)
    {
		if (aiming)
        {
			TapToShoot();
        } else
        {
			MoveToAim();
        }
    }
}
