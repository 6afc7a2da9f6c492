/*
 * Modal immediate-mode GUI dialog that shows one assert message and pauses the game while it is
 * up. Initialise must be called before the first OnGUI, because it stores the error and both
 * callbacks, saves the current Time.timeScale and sets it to zero. Either button restores the
 * saved time scale before invoking its callback. IGNORE also passes the error's hash so the caller
 * can suppress repeats.
 */
using System;
using UnityEngine;

namespace DradaVia.Debugging
{
	public class AssertDialog : MonoBehaviour
	{
		private AssertManager.ErrorContainer m_errorContainer;
		private float m_previousTimeScale;
		private Action m_closedCallback;
		private Action<String> m_ignoreCallback;
		
		public void Initialise(AssertManager.ErrorContainer errorContainer, Action closedCallback, Action<String> ignoreCallback)
		{
			m_errorContainer = errorContainer;
			m_closedCallback = closedCallback;
			m_ignoreCallback = ignoreCallback;
			
			m_previousTimeScale = Time.timeScale;
			Time.timeScale = 0.0f;
		}

		void OnGUI()
		{
			// The styles are static, built on the first OnGUI call and shared by every dialog
			// instance.
			if (s_myBoxStyle == null)
			{
				s_myBoxStyle = new GUIStyle(GUI.skin.box);
				s_myBoxStyle.fontSize = 70;
				
				s_myLabelStyle = new GUIStyle(GUI.skin.label);
				s_myLabelStyle.fontSize = 40;
				
				s_myButtonStyle = new GUIStyle(GUI.skin.button);
				s_myButtonStyle.fontSize = 60;
			}
			
			float xOrigin = Screen.width * 0.5f;
			float yOrigin = Screen.height * 0.5f;
			
			GUI.backgroundColor = Color.grey;
			GUI.contentColor = Color.white;
			// The box covers 90% of the width and 85% of the height, centred, with the label at
			// 80% of that. On a 1000x800 screen the box spans x 50 to 950 and y 60 to 740.
			GUI.Box(new Rect(xOrigin - Screen.width * 0.9f * 0.5f, yOrigin - Screen.height * 0.85f * 0.5f, Screen.width * 0.9f, Screen.height * 0.85f), "ASSERT", s_myBoxStyle);
			GUI.Label(new Rect(xOrigin - Screen.width * 0.9f * 0.8f * 0.5f, yOrigin - Screen.height * 0.85f * 0.8f * 0.5f, Screen.width * 0.9f * 0.8f, Screen.height * 0.85f * 0.8f), m_errorContainer.message, s_myLabelStyle);
			
			// The two buttons split the bottom tenth of the box into halves. On 1000x800 IGNORE
			// sits at x 50 and CLOSE at x 500, each 450 wide and 68 high from y 672.
			bool ignoreClicked = GUI.Button(new Rect(xOrigin - Screen.width * 0.9f * 0.5f, yOrigin + Screen.height * 0.85f * 0.5f - Screen.height * 0.85f * 0.1f, Screen.width * 0.9f * 1.0f * 0.5f, Screen.height * 0.85f * 0.1f), "IGNORE", s_myButtonStyle);
			if (ignoreClicked)
			{
				// The dialog never hides itself, so it keeps drawing until the callback
				// deactivates it.
				Time.timeScale = m_previousTimeScale;
				m_ignoreCallback(m_errorContainer.encrypt);
			}
			
			bool closeClicked = GUI.Button(new Rect(xOrigin, yOrigin + Screen.height * 0.85f * 0.5f - Screen.height * 0.85f * 0.1f, Screen.width * 0.9f * 1.0f * 0.5f, Screen.height * 0.85f * 0.1f), "CLOSE", s_myButtonStyle);
			if (closeClicked)
			{
				Time.timeScale = m_previousTimeScale;
				m_closedCallback();
			}
		}

		private static GUIStyle s_myBoxStyle;
		private static GUIStyle s_myLabelStyle;
		private static GUIStyle s_myButtonStyle;
	}
}
