/*
 * Shows an integer in a UI Text and animates it down from an old value to a new one, then runs a
 * callback. Config must come first: it shows the start value and stores the target and the
 * callback. Countdown then either jumps to the target or starts a decrease. While a decrease is
 * running, Update lowers the value each frame until it reaches the target.
 */
using UnityEngine;
using UnityEngine.UI;

using DradaVia;
using DradaVia.Audio;
using DradaVia.Utils;

public class CountDownValue : MonoBehaviour
{
	[SerializeField] private bool m_decreaseOverTime = true;
	[SerializeField] private Text m_text;

	private float m_currentValue;
	private int m_decreaseScale = 300;
	private int m_decreaseValueTarget;
	private bool m_decrease;
	private System.Action m_finishedCallback;
	private int m_newValue;

	private void Update()
	{
		// Countdown
		if (m_decrease)
		{
			// The value drops at m_decreaseScale units per second, so going from 1000 to 100 at
			// 300 takes about 3 seconds. Once the value reaches the target, the text snaps to the
			// exact target and then the callback runs.
			if (m_decreaseValueTarget < m_currentValue)
			{
				m_currentValue -= m_decreaseScale * Time.deltaTime;
				SetStringAmount(m_currentValue);
			}
			else
			{
				SetStringAmount(m_decreaseValueTarget);
				m_decrease = false;

				if (m_finishedCallback != null)
				{
					m_finishedCallback();
				}
			}
		}
	}


	private void SetInitState(float amount)
	{
		m_currentValue = amount;
		SetStringAmount(amount);
	}


	private void SetStringAmount(float amount)
	{
		if(m_text)
		{
			amount = Mathf.Round(amount);
			// The shown value is rounded to a whole number, and any negative value is shown as 0.
			amount = Mathf.Clamp(amount, 0, int.MaxValue);
			m_text.text = amount.ToString();
		}
	}
        

	public void Config(int oldValue, int newValue, System.Action finishedCallback, float delayInSeconds)
	{
		SetInitState(oldValue);
		m_finishedCallback = finishedCallback;
		m_newValue = newValue;
	}


	public void Countdown()
	{
		if (!m_decreaseOverTime)
		{
			SetInitState(m_newValue);
		}
		else
		{
			// If the new value is not below the current one, or decreasing over time is turned
			// off, the text jumps straight to the new value and the finished callback never runs.
			m_decrease = m_newValue < m_currentValue;

			if (!m_decrease)
			{
				SetInitState(m_newValue);
			}

			m_decreaseValueTarget = m_newValue;
		}
	}
}
