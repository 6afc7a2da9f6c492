/*
 * Lifts the object to its grandparent, then each frame sets its forward to the fixed direction
 * (0,-1,1).
 */
using UnityEngine;

public class RotateTowardsCamera : MonoBehaviour
{
    Camera m_camera;

    void Start()
    {
        m_camera = Camera.main;
        transform.parent = transform.parent.parent;
    }

    void Update()
    {
        if (m_camera)
        {
            transform.forward = new Vector3(0,-1,1);
        }
    }
}
