/*
 * Moves the camera rig along the chained level chunks. TransitionToNextLevel glides to the chunk
 * just chained on, keeping the rig's offset from its chunk, then calls back and announces the
 * arrival, and a boss level. TransitionToBoss closes in on the killed boss. ResetCamera jumps back
 * to the first chunk at the origin. Each passed stage fills a pip.
 */
using System;
using System.Collections;
using PrilaLia;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private const float TRANSITION_TIME = 1f;
    private const float BOSS_ZOOM = 0.5f;

    private Vector3 m_startPosition;
    private Coroutine m_transition;

    private void Awake()
    {
        m_startPosition = transform.position;
    }

    public void TransitionToNextLevel(Action onArrived, bool isWorldBoss)
    {
        GameplayEvents.SendPipNotificationEvent();

        MoveTo(m_startPosition + ScenarioManager.CurrentChunkPosition, delegate
        {
            onArrived();
            GameplayEvents.SendLevelTransitionFinishedEvent();
            if (isWorldBoss)
            {
                GameplayEvents.SendBossLevelEvent();
            }
        });
    }

    public void TransitionToBoss(Gunman boss)
    {
        GameplayEvents.SendPipNotificationEvent();

        MoveTo(transform.position + (boss.transform.position - transform.position) * BOSS_ZOOM, null);
    }

    public void ResetCamera()
    {
        StopTransition();
        transform.position = m_startPosition;
    }

    private void MoveTo(Vector3 target, Action onArrived)
    {
        StopTransition();
        m_transition = StartCoroutine(Transition(transform.position, target, onArrived));
    }

    private void StopTransition()
    {
        if (m_transition != null)
        {
            StopCoroutine(m_transition);
            m_transition = null;
        }
    }

    private IEnumerator Transition(Vector3 from, Vector3 target, Action onArrived)
    {
        for (float time = 0f; time < TRANSITION_TIME; time += Time.deltaTime)
        {
            transform.position = from + (target - from) * (time / TRANSITION_TIME);
            yield return null;
        }

        transform.position = target;
        m_transition = null;

        if (onArrived != null)
        {
            onArrived();
        }
    }
}
