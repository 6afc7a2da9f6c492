/*
 * Queues assert messages and shows them one at a time in a single reusable AssertDialog.
 * HandleError joins the system and message, uses the MD5 hash of that text as its identity, drops
 * it if that hash was ignored, then enqueues it and tries to show the next error. Closing or
 * ignoring the dialog deactivates it and pulls the next queued error, skipping any whose hash was
 * ignored in the meantime. Calls to HandleError are removed at compile time unless ELLAVIO_ASSERTS
 * is defined.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

namespace DradaVia.Debugging
{
	public class AssertManager
	{
		public struct ErrorContainer
		{
			public ErrorContainer(String message, String encrypt)
			{
				this.message = message;
				this.encrypt = encrypt;
			}

			public readonly String message;
			public readonly String encrypt;
		}
		
		[Conditional("ELLAVIO_ASSERTS")]
		public void HandleError(String system, String message)
		{
			var stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append(system);
			stringBuilder.AppendLine();
			stringBuilder.Append(message);

			String finalMessage = stringBuilder.ToString();
			String encryptedMessage = Utils.Encryption.CalculateMD5Hash(finalMessage);
			
			// Rejecting ignored hashes here keeps them from building up in the queue.
			if (m_ignoreAsserts.Contains(encryptedMessage))
			{
				return;
			}
			
			ErrorContainer errorContainer = new ErrorContainer(finalMessage, encryptedMessage);
			m_pendingErrors.Enqueue(errorContainer);
			CheckForNextAssert();
		}

		private void CheckForNextAssert()
		{
			if (CanShowNextAssert())
			{
				bool hasShownAssert = false;
				// The loop discards queued errors that were ignored after they were enqueued and
				// stops after showing one.
				while (m_pendingErrors.Count > 0 && !hasShownAssert)
				{
					var errorContainer = m_pendingErrors.Dequeue();
					if (m_ignoreAsserts.Contains(errorContainer.encrypt))
					{
						continue;
					}

					ShowAssert(errorContainer);
					hasShownAssert = true;
				}
			}
		}

		private bool CanShowNextAssert()
		{
			// An active dialog means an assert is on screen, so new errors stay queued until it
			// closes.
			if (m_assertDialog != null
			    && m_assertDialog.gameObject.activeSelf)
			{
				return false;
			}

			return true;
		}

		private void ShowAssert(ErrorContainer errorContainer)
		{
			// The dialog object is created once, then reactivated and re-initialised for each
			// later assert.
			if (m_assertDialog == null)
			{
				var assertGameObject = new GameObject("Assert");
				m_assertDialog = assertGameObject.AddComponent<AssertDialog>();
			}

			m_assertDialog.gameObject.SetActive(true);
			m_assertDialog.Initialise(errorContainer, AssertClosedCallback, AssertIgnoreCallback);
		}

		private void AssertClosedCallback()
		{
			m_assertDialog.gameObject.SetActive(false);
			CheckForNextAssert();
		}

		private void AssertIgnoreCallback(String encryptString)
		{
			if (!m_ignoreAsserts.Contains(encryptString))
			{
				m_ignoreAsserts.Add(encryptString);
			}

			m_assertDialog.gameObject.SetActive(false);
			CheckForNextAssert();
		}
		
		private AssertDialog m_assertDialog;
		private Queue<ErrorContainer> m_pendingErrors = new Queue<ErrorContainer>();
		/// <summary>
		/// This holds the hashes of errors ignored for the lifetime of this manager.
		/// </summary>
		private HashSet<String> m_ignoreAsserts = new HashSet<string>();
	}
}
