/*
 * Keeps a loading indicator visible while any request is pending. It counts AddRequest and
 * RemoveRequest calls and hides this object and its linked objects when the count drops back to
 * zero.
 */
using UnityEngine;
using DradaVia.Utils;

namespace DradaVia.UI {
	public class LoadingSpinnerWidget : BaseBehaviour {

		[SerializeField]
		private GameObject[] m_turnOnObjects;

		int m_numPendingRequests = 0;

		void Awake() {
			ActivateSpinner(false);
		}

		public void Clear() {
			m_numPendingRequests = 0;
			ActivateSpinner(false);
		}

		public void AddRequest() {
			m_numPendingRequests++;
			ActivateSpinner(true);
		}

		public void RemoveRequest() {
			m_numPendingRequests--;
			// Clamping matters: after Add, Remove, Remove the count stays 0, so a later Add, Add,
			// Remove still leaves it at 1 and visible.
			if(m_numPendingRequests <= 0) {
				m_numPendingRequests = 0;
				ActivateSpinner(false);
			}
		}

		private void ActivateSpinner( bool activate ) {
			
			ActivateTurnOnObjects(activate);
			this.gameObject.SetActive( activate );
		}

		private void ActivateTurnOnObjects( bool activate ) {

			foreach (GameObject go in m_turnOnObjects) {
				go.SetActive(activate);
			}
		}
	}
}
