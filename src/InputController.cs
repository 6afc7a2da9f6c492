/*
 * Turns horizontal drags into a snapped yaw for the attached gunman, and turns short taps into a
 * shoot event. A press reported by TouchArea records the start position, the rotation and the
 * frame, and arms Update. While the button is held, Update maps horizontal travel since the press
 * to a yaw offset from the rotation at press, snaps it to the snap angle, plays haptics on each
 * new step and keeps a ring of recent rotations. On release it restores an older rotation from
 * that ring and shoots if the touch was brief and barely moved.
 */
using DradaVia;
using DradaVia.Utils;
using PrilaLia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InputController : MonoBehaviour
{
    /// <summary>
    /// Threshold as a fraction of screen width: 0.00875, so on a 1080-pixel-wide screen about 9.45
    /// pixels of horizontal travel starts rotation.
    /// </summary>
    const float DRAG_DISTANCE = 8.75f * 0.001f;
    public bool Stationary { set { m_static = value; } }
    public bool Disabled { set { m_disabled = value; } }

    bool m_static;
    float m_yaw = 0f;
    Vector3 m_startPosition;
    Vector3 m_lastPosition;
	float m_snapAngle = 11.25f;
	float m_speed = 500f;

    const float TAP_SHOOT_DELAY = 0.2f;
    float m_tapTimer;

	bool m_disabled;
	/// <summary>
	/// Static, so one shot per press is shared by every controller; each DOWN press clears it.
	/// </summary>
	static bool s_hasShot;
    /// <summary>
    /// Once the threshold is crossed, this stays true for the rest of the press, so rotation keeps
    /// following the finger even when it returns near the start.
    /// </summary>
    bool m_bypassDrag;

    //Try to avoid moving the gun on the first few frames while the device is still initializing the platform.
    int m_initFrameCount;

    //Avoid the android bug that glitches the camera on the first few frames.
    Quaternion[] m_prevAngles;
    int m_angleIndex=0;
    readonly int nFrames = 3;

    //Vibration
    SimpleHaptics.Type m_currentHapticType = SimpleHaptics.Type.LIGHT;

    Vector3 m_initialRotation;

    bool m_down = false;

    float m_startY;
    bool m_isPlayer;
    Quaternion m_lastRotation;
    bool m_canOverridePopup = true;

    private void Awake()
    {
        m_prevAngles = new Quaternion[nFrames];
        // TouchArea.Input is static, so the handler is removed in OnDestroy to stop it being
        // called on a destroyed controller.
        TouchArea.Input += TouchArea_Input;
        var gunman = GetComponent<Gunman>();
        m_isPlayer = !gunman.IsEnemy;
	}
	
	void OnDestroy()
	{
        TouchArea.Input -= TouchArea_Input;

    }

	void Start()
	{
		m_snapAngle = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.snapAngle;
		// Gives degrees of yaw for a drag across the full screen width, e.g. dragSpeed 5 gives 500
		// degrees per screen width.
		m_speed = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.dragSpeed * 100f;
	}

    private void TouchArea_Input(TouchArea.PressType press)
    {
        // Presses are ignored here, so m_down stays false and Update does nothing for them.
        if(m_disabled || m_static)
		{
			return;
		}

        //Send FTUE event when the player starts the aim;
        if (press == TouchArea.PressType.DOWN)
        {
			s_hasShot = false;

			m_startPosition = m_lastPosition = Input.mousePosition;
            m_tapTimer = 0;
            m_bypassDrag = false;

            m_initFrameCount = Time.frameCount;

            // Yaw is computed from this rotation each frame rather than accumulated, so it depends
            // only on total travel since the press.
            m_initialRotation = transform.localRotation.eulerAngles;

            m_yaw = 0f;

            m_down = true;

            m_startY = Input.mousePosition.y / Screen.height;

            GameplayEvents.SendShowFTUEHand(false);
        }
    }

    void Update()
    {
		if(GameManager.Instance.GameState != GameStates.STATE_PLAY || m_disabled || m_static)
        {
			return;
		}

        if (Input.GetMouseButton(0) && m_down)
        {
            var gameSettings = Ellavio.GetGameSettings();

            //Has this player actually made a swipe? Only blink FTUE hand then 
            m_tapTimer += Time.deltaTime;
            // Vertical travel in percent of screen height, e.g. start 0.60 and now 0.45 gives 15.
            float percentageY =((m_startY-Input.mousePosition.y/Screen.height)*100);
            if(Mathf.Abs(percentageY)>gameSettings.gameplaySettings.verticalSensitivityForTutorial)
			    GameplayEvents.SendShowFTUEHand(true);

            var dist = Input.mousePosition.x - m_startPosition.x;
            if (Mathf.Abs(dist) / Screen.width > DRAG_DISTANCE || m_bypassDrag)
            {
                //Send Event To hide popup;
                if (m_canOverridePopup)
                {
                    GameplayEvents.SendInputOverridePopupEvent();
                    m_canOverridePopup = false;
                }

                // With speed 500 and a drag of 0.1 screen widths this is 50 degrees added to the
                // press yaw; ClampRotation with an 11.25 snap then turns 50 into 45.
                m_yaw = m_speed * (dist / Screen.width);
				var newRotation = m_initialRotation + new Vector3(0, m_yaw, 0);
                transform.localRotation = Quaternion.Euler(newRotation);

                ClampRotation();

                m_bypassDrag = true;
            }
            m_lastPosition = Input.mousePosition;

            TryHaptics();

			//Keep track of the last rotations so we can override any undesired rotation that takes place when releasing the finger from the screen.
			m_prevAngles[m_angleIndex] = transform.rotation;
            m_angleIndex++;
            if (m_angleIndex >= nFrames) { m_angleIndex = 0; }
        }

        if (Input.GetMouseButtonUp(0) && m_down)
        {
            //Send Event To Active Popup
            m_canOverridePopup = true;

            // Skipped for presses lasting nFrames frames or fewer, where the ring may still hold
            // rotations from an earlier press.
            if (Time.frameCount - m_initFrameCount > nFrames)
            {
                // With nFrames 3 this always lands on m_angleIndex itself, e.g. index 1 gives -2
                // then 1, the oldest stored rotation.
                int idx = m_angleIndex - nFrames;
                if (idx < 0) { idx += nFrames; }
                transform.rotation = m_prevAngles[idx];
            }

            // A tap shoots only if nothing has shot this press, it lasted under 0.2 s, and the
            // finger moved less than DRAG_DISTANCE horizontally.
            if (!s_hasShot && m_tapTimer < TAP_SHOOT_DELAY && Mathf.Abs(m_lastPosition.x - m_startPosition.x) / Screen.width < DRAG_DISTANCE)
            {
                s_hasShot = true;
                GameplayEvents.SendShootEvent();
                SimpleHaptics.Trigger(SimpleHaptics.Type.HEAVU, 15, 0.1f);
            }
            m_down = false;
        }
    }

    void TryHaptics()
    {
        var gameSettings = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings();
        // Because rotation is snapped, this fires when the yaw crosses into a new step, and only
        // for the player gunman.
        if (m_isPlayer && gameSettings.gameplaySettings.hapticsOnRotationSnap && m_lastRotation != transform.localRotation)
        {
            SimpleHaptics.Trigger(m_currentHapticType, 15, 0.1f);
            //Swap haptic types. For this game we are using Light followed by Medium, to give it some variety
            if(m_currentHapticType == SimpleHaptics.Type.LIGHT)
            {
                m_currentHapticType = SimpleHaptics.Type.MEDIUM;
            }
            else
            {
                m_currentHapticType = SimpleHaptics.Type.LIGHT;
            }
        }
        // Updated on every call so the next frame compares against this one.
        m_lastRotation = transform.localRotation;
    }

	IEnumerator ShootDelay()
	{
		yield return null;
		GameplayEvents.SendShootEvent();
	}

    public void DrawGunGizmos(Vector3 initialDir)
    {
        //Draw steps to indicate clampRotation
        Gizmos.color = Color.black;
        // Lines start from the angle between initialDir and +X around Y and repeat every snap
        // angle, length 25, across the full circle.
        float angle = Vector3.SignedAngle(initialDir, Vector3.right, Vector3.up);
        for (float i = 0; i <= 360; i += m_snapAngle)
        {
            var a = (angle + i) * Mathf.Deg2Rad;
            float x = Mathf.Cos(a);
            float y = Mathf.Sin(a);
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(x, 0f, y) * 25);
        }
    }

    public void ClampRotation()
    {
        Vector3 euler = transform.localRotation.eulerAngles;
        {
            float yaw = euler.y;
            // Rounds to the nearest step, e.g. 50 / 11.25 = 4.44, rounded to 4, giving 45 degrees.
            yaw = Mathf.Round(yaw / m_snapAngle) * m_snapAngle;
            euler.y = yaw;
            transform.localRotation = Quaternion.Euler(euler);
        }
    }

}
