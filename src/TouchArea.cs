/*
 * The full-screen touch catcher. It reads the engine's pointer each frame and raises the static
 * Input event: DOWN when the pointer goes down and NORMAL when it comes up again, a tap.
 */
using UnityEngine;

public class TouchArea : MonoBehaviour
{
    public enum PressType
    {
        DOWN,
        NORMAL
    }

    public delegate void PressDelegate(PressType press);

    public static event PressDelegate Input;

    private bool m_pressed;

    private void Update()
    {
        if (UnityEngine.Input.GetMouseButtonDown(0))
        {
            m_pressed = true;
            SendInput(PressType.DOWN);
        }

        if (m_pressed && UnityEngine.Input.GetMouseButtonUp(0))
        {
            m_pressed = false;
            SendInput(PressType.NORMAL);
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
