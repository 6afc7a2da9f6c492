/*
 * The full-screen touch catcher. It reads the engine's pointer each frame and raises the static
 * Input event: DOWN when the pointer goes down, and NORMAL when it comes up again from a tap, a
 * press that moved no further than a tap may move to shoot (a drag sends no NORMAL).
 */
using UnityEngine;

public class TouchArea : MonoBehaviour
{
    private const float TAP_DISTANCE = 8.75f * 0.001f;

    public enum PressType
    {
        DOWN,
        NORMAL
    }

    public delegate void PressDelegate(PressType press);

    public static event PressDelegate Input;

    private bool m_pressed;
    private Vector3 m_pressPosition;

    private void Update()
    {
        if (UnityEngine.Input.GetMouseButtonDown(0))
        {
            m_pressed = true;
            m_pressPosition = UnityEngine.Input.mousePosition;
            SendInput(PressType.DOWN);
        }

        if (m_pressed && UnityEngine.Input.GetMouseButtonUp(0))
        {
            m_pressed = false;
            if (Mathf.Abs(UnityEngine.Input.mousePosition.x - m_pressPosition.x) / Screen.width < TAP_DISTANCE)
            {
                SendInput(PressType.NORMAL);
            }
        }
    }

    private static void SendInput(PressType press)
    {
        if (Input != null)
        {
            Input(press);
        }
    }
}
