using UnityEngine;

namespace Construction {
	/// <summary>
	/// Finish zone for moving enemies
	/// </summary>
	public class FinishZone : MonoBehaviour {
		// Events
		System.Action onReach;
		System.Action onOut;
		GameObject reachedObject;

		/// <summary>
		/// Set action
		/// </summary>
		/// <param name="onReach">On Reach action.</param>
		public void SetReachAction(System.Action onReach) {
			this.onReach = onReach;
		}

		/// <summary>
		/// Set action
		/// </summary>
		/// <param name="onOut">On Out action.</param>
		public void SetOutAction(System.Action onOut) {
			this.onOut = onOut;
		}

		/// <summary>
		/// Clear actions
		/// </summary>
		public void ClearActions() {
			onReach = null;
			onOut = null;
		}

		/// <summary>
		/// Actions on reach enemies
		/// </summary>
		/// <param name="collider">Collider.</param>
		void OnTriggerEnter(Collider collider) {
			GameObject colliderGO = collider.gameObject;
			MovingObject movingUnit = colliderGO.GetComponent<MovingObject>();

			// Only the first arriving moving object fires the reach action; further arrivals are
			// ignored until it exits.
			if((movingUnit != null) && (onReach != null) && (reachedObject == null) && movingUnit) {
				reachedObject = colliderGO;
				onReach();
			}
		}

		/// <summary>
		/// Actions when the object goes beyond
		/// </summary>
		/// <param name="collider">Collider.</param>
		void OnTriggerExit(Collider collider) {
			MovingObject movingUnit = collider.gameObject.GetComponent<MovingObject>();

			if((movingUnit != null) && (movingUnit.gameObject == reachedObject)) {
				reachedObject = null;
			}

			// The out action fires once per moving object, because isMoved stays true after the
			// first exit. The object need not be the one that triggered reach.
			if((movingUnit != null) && (onOut != null) && !movingUnit.isMoved) {
				movingUnit.isMoved = true;
				onOut();
			}
		}
	}
}
