/*
 * Scrolls the left track's texture each frame by the body's speed, with direction taken from the
 * sign of the vertical movement input, so the track appears to roll with the vehicle.
 */
namespace Construction
{
	using CnControls;
	using UnityEngine;

	public class BulldozerControl : MonoBehaviour
	{
		const float TRACK_SPEED_FACTOR = 0.4f;

		[SerializeField]
		Material leftTrack;

		void Update()
		{
			ApllyTrackOffset();
		}

		void ApllyTrackOffset()
		{
			float inputSpeed = CnInputManager.GetAxis("ExcavatorMovingVertical");
			float inputRotate = CnInputManager.GetAxis("ExcavatorMovingHorizontal");

			var verticalOffset = GetComponent<Rigidbody>().velocity.magnitude * Mathf.Sign(inputSpeed) * Time.deltaTime;
			leftTrack.mainTextureOffset += new Vector2(0f, verticalOffset);
		}
	}
}
