/*
 * A cubic Bezier curve through four control points in local space. GetPoint gives the world
 * position at t from 0 to 1, GetVelocity the world-space derivative there.
 */
using UnityEngine;

public class Spline : MonoBehaviour
{
    [SerializeField] private Vector3[] m_points = { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f) };

    public Vector3 GetPoint(float t)
    {
        t = Mathf.Clamp(t, 0f, 1f);
        float u = 1f - t;
        Vector3 local = m_points[0] * (u * u * u) + m_points[1] * (3f * u * u * t) + m_points[2] * (3f * u * t * t) + m_points[3] * (t * t * t);
        return transform.TransformPoint(local);
    }

    public Vector3 GetVelocity(float t)
    {
        t = Mathf.Clamp(t, 0f, 1f);
        float u = 1f - t;
        Vector3 local = (m_points[1] - m_points[0]) * (3f * u * u) + (m_points[2] - m_points[1]) * (6f * u * t) + (m_points[3] - m_points[2]) * (3f * t * t);
        return transform.TransformPoint(local) - transform.position;
    }
}
