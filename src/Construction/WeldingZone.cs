using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Construction {
	/// <summary>
	/// Welding Target Script
	/// </summary>
	public class WeldingZone : MonoBehaviour {
		IEnumerator weldingRails;		// корутины
		Welding welding;				// сварка
		private List<IWeldingZone> listeners = new List<IWeldingZone>();	// action welding

		/// <summary>
		/// Set action
		/// </summary>
		public void SetWeldingAction(IWeldingZone listener) {
			// A listener is added only once, so each listener is notified once per weld.
			if (!listeners.Contains(listener)) {
				listeners.Add(listener);
			}
		}

		/// <summary>
		/// Clear action
		/// </summary>
		/// <param name="listener">Listener.</param>
		public void ClearWeldingAction(IWeldingZone listener) {
			listeners.Remove(listener);
		}

		/// <summary>
		/// Default Trigger Enter
		/// </summary>
		/// <param name="collider">Collider.</param>
		void OnTriggerEnter(Collider collider) {
			// The field holds the Welding of the last entering or exiting collider, which
			// TimeWeldingRails uses.
			welding = collider.gameObject.GetComponent<Welding>();

			if(welding != null) {
				welding.weldingControl.StartWelding(true);
				// Welding completes only after 3 uninterrupted seconds inside the zone. On exit,
				// every pending call is cancelled by name.
				Invoke("TimeWeldingRails", 3.0f);
			}
		}

		/// <summary>
		/// Default Trigger Exit
		/// </summary>
		/// <param name="collider">Collider.</param>
		void OnTriggerExit(Collider collider) {
			welding = collider.gameObject.GetComponent<Welding>();
			if(welding != null) {
				welding.weldingControl.StartWelding(false);
				CancelInvoke("TimeWeldingRails");
			}
		}

		/// <summary>
		/// Continuing to weld
		/// </summary>
		void TimeWeldingRails() {
			// With no listeners the zone stays active and welding keeps running.
			foreach (IWeldingZone listener in listeners){
				gameObject.SetActive(false);
				welding.weldingControl.StartWelding(false);
				listener.OnWeldingZone();
			}
		}
	}
}
