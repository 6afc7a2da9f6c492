/*
 * Plays the states of the Animator on its object and calls back when the state played has ended
 * (or the Animator has left it). Playing another state drops the callback of the one before. The
 * clips' animation events reach the scripts on this object through the Animator.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DradaVia.UI {
	public class UIAnimator : MonoBehaviour {

		private Animator m_animator;
		private Coroutine m_waitForEnd;

		public Animator GetAnimator() {
			if (m_animator == null) {
				m_animator = GetComponent<Animator>();
			}
			return m_animator;
		}

		public void PlayAnimation(string animationName, Action onComplete = null, int layer = 0, bool unscaledTime = false) {
			if (m_waitForEnd != null) {
				StopCoroutine(m_waitForEnd);
				m_waitForEnd = null;
			}
			Animator animator = GetAnimator();
			animator.updateMode = unscaledTime ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
			animator.Play(animationName, layer, 0f);
			if (onComplete != null) {
				m_waitForEnd = StartCoroutine(WaitForEnd(animationName, layer, onComplete));
			}
		}

		public void SetAnimatorSpeed(float speed) {
			GetAnimator().speed = speed;
		}

		private IEnumerator WaitForEnd(string animationName, int layer, Action onComplete) {
			// The Animator enters the state on its next update.
			yield return null;
			while (true) {
				AnimatorStateInfo state = m_animator.GetCurrentAnimatorStateInfo(layer);
				if (!state.IsName(animationName) || state.normalizedTime >= 1f) {
					break;
				}
				yield return null;
			}
			m_waitForEnd = null;
			onComplete();
		}
	}
}
