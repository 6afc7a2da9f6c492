/*
 * Init replaces the body text, but null or empty text, or an unassigned text field, keeps the
 * current text.
 */
using UnityEngine;
using UnityEngine.UI;
using DradaVia.Utils;

namespace DradaVia.UI {
	public class PopUpInfo : PopUpBase {

		[SerializeField]
		private Text m_bodyText;

		public void Init( string bodyTextOverride) {
			if( !string.IsNullOrEmpty( bodyTextOverride ) && m_bodyText != null ) {
				m_bodyText.text = bodyTextOverride;
			}
		}
	}
}
