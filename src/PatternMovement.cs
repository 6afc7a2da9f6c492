/*
 * One step of a Pattern: moves its GameObject by m_move in local space over m_duration seconds.
 * Play runs the step forward from a time offset and PlayBackwards runs it in reverse, both with
 * time scaled by speed; at the end the callback gets the time left over. Stop ends the step early,
 * and with reset puts the object back where the step began.
 */
using System;
using System.Collections;
using UnityEngine;

public class PatternMovement : MonoBehaviour
{
    [SerializeField] private Vector3 m_move = Vector3.zero;
    [SerializeField] private float m_duration = 1f;

    private Coroutine m_playing;
    private Vector3 m_from;

    public float Duration
    {
        get { return m_duration; }
    }

    public void Play(Action<float> onFinished, float offset, float speed)
    {
        Run(m_move, onFinished, offset, speed);
    }

    public void PlayBackwards(Action<float> onFinished, float offset, float speed)
    {
        Run(-m_move, onFinished, offset, speed);
    }

    public void Stop(bool reset)
    {
        if (m_playing != null)
        {
            StopCoroutine(m_playing);
            m_playing = null;

            if (reset)
            {
                transform.localPosition = m_from;
            }
        }
    }

    private void Run(Vector3 move, Action<float> onFinished, float offset, float speed)
    {
        Stop(false);
        m_from = transform.localPosition;
        m_playing = StartCoroutine(Move(move, onFinished, offset, speed));
    }

    private IEnumerator Move(Vector3 move, Action<float> onFinished, float time, float speed)
    {
        while (time < m_duration)
        {
            transform.localPosition = m_from + move * (time / m_duration);
            yield return null;
            time += Time.deltaTime * speed;
        }

        transform.localPosition = m_from + move;
        m_playing = null;
        onFinished(time - m_duration);
    }
}
