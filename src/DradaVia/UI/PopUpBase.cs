/*
 * Base of the popups. ShowPopup makes one from a prefab (or a prefab's Resources path) under the
 * scene's canvas and hands it back before it starts, so the caller's Init runs first. Close calls
 * the callback given to ShowPopup and destroys the popup.
 */
using System;
using System.Collections.Generic;
using DradaVia.Utils;
using UnityEngine;

namespace DradaVia.UI {
	public class PopUpBase : BaseBehaviour {

		private static readonly List<PopUpBase> s_activePopups = new List<PopUpBase>();

		private Action m_onClosed;

		public static T ShowPopup<T>(string resourcesPath, Action onClosed = null) where T : PopUpBase {
			return ShowPopup<T>(Resources.Load<GameObject>(resourcesPath), onClosed);
		}

		public static T ShowPopup<T>(GameObject prefab, Action onClosed) where T : PopUpBase {
			Canvas canvas = Umbrella.Instance.Core.GetCanvas();
			GameObject popupObject = Instantiate(prefab, canvas != null ? canvas.transform : null);
			T popup = popupObject.GetComponent<T>();
			popup.m_onClosed = onClosed;
			s_activePopups.Add(popup);
			return popup;
		}

		public static bool IsTherePopupActive() {
			return s_activePopups.Count > 0;
		}

		public void Close() {
			s_activePopups.Remove(this);
			Destroy(gameObject);
			Action onClosed = m_onClosed;
			m_onClosed = null;
			if (onClosed != null) {
				onClosed();
			}
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			s_activePopups.Remove(this);
		}
	}
}
