/*
 * Turns a GUI control value into arm rotation and lays asphalt while the arm is near its maximum
 * angle. Update rotates the arm according to the current state. It starts placement when the arm
 * reaches the limit and stops it when the arm leaves. Meanwhile it stretches the spawned strip
 * along z by the paver's distance from where placement began. Placement also sets the car
 * controller's excavatorRotateDisable flag and the optional placer's IsPlacing.
 */
using UnityEngine;

namespace Construction
{
    public class AsphaltPaverControl : MonoBehaviour
    {
		[SerializeField]
		private Transform workArm;

		[SerializeField]
		private string armEventTag;

		[SerializeField]
		private GameObject asphaltPrefab;

		[SerializeField]
		private PlacerMech asphaltPlacer;

		[SerializeField]
		private AudioSource hydraulicSound;

		private const float SPEED_ARM_ROTATE = 2.0f;

		private const float ARM_MAX_ANGLE = 5f;
		private const float ARM_MIN_ANGLE = 0f;

		private ManipulatorState armState = ManipulatorState.Zero;

		private float currentArmRotate = 0f;
		private bool playHydraulicSound = false;
		private bool isAsphaltPlace = false;

		private RCCCarControllerV2 rccCarControl;

		private GameObject currentAsphalt;
		private Vector3 startAsphaltPos;

		private void Start()
		{
			Singleton<GUIController>.Instance.AddEventListener(armEventTag, ArmChangeState);
			rccCarControl = GetComponent<RCCCarControllerV2>();
		}

		/// <summary>
		/// Uses a dead band: 0.3 gives Down, 0.7 gives Up, and any value from 0.4 to 0.6 gives
		/// Zero.
		/// </summary>
		private void ArmChangeState(float value)
		{
			if (value < 0.4f)
			{
				armState = ManipulatorState.Down;
			}
			else if (value > 0.6f)
			{
				armState = ManipulatorState.Up;
			}
			else
			{
				armState = ManipulatorState.Zero;
			}
		}

		private void Update()
		{

			if (armState == ManipulatorState.Up)
			{
				ArmRotate(-SPEED_ARM_ROTATE, workArm, ARM_MIN_ANGLE, ARM_MAX_ANGLE, ref currentArmRotate);
			}
			else if (armState == ManipulatorState.Down)
			{
				ArmRotate(SPEED_ARM_ROTATE, workArm, ARM_MIN_ANGLE, ARM_MAX_ANGLE, ref currentArmRotate);
			}

			// Separate tolerances keep jitter near the limit from respawning strips: with
			// ARM_MAX_ANGLE 5, placement starts above 4.9 and stops only below 4.8.
			if (!isAsphaltPlace && Mathf.Abs(currentArmRotate - ARM_MAX_ANGLE) < 0.1f)
			{
				isAsphaltPlace = true;
				StartAsphaltPlace();
				Debug.Log("isAsphaltPlace = true");
			}
			else if (isAsphaltPlace && Mathf.Abs(currentArmRotate - ARM_MAX_ANGLE) > 0.2f)
			{
				isAsphaltPlace = false;
				StopAsphaltPlace();
				Debug.Log("isAsphaltPlace = false");
			}

			if (currentAsphalt != null)
			{
				var scale = currentAsphalt.transform.localScale;
				// Driving 11 units from the start point gives a z scale of 2.
				scale.z = Vector3.Distance(transform.position, startAsphaltPos) / 5.5f;
				currentAsphalt.transform.localScale = scale;
            }

			HydraulicSound(playHydraulicSound);
		}

		/// <summary>
		/// Moves only while there is room toward the limit it heads for, so the angle can overshoot
		/// that limit by at most one frame's step.
		/// </summary>
		void ArmRotate(float factor, Transform armTransform, float minAngle, float maxAngle, ref float currentAngle)
		{
			if ((factor > 0.0001f && currentAngle < maxAngle) || (factor < -0.0001f && currentAngle > minAngle))
			{
				var angle = factor * Time.deltaTime;
				currentAngle += angle;
				var rotation = Quaternion.AngleAxis(angle, Vector3.right);
				armTransform.localRotation *= rotation;

				// This flag is cleared every frame in HydraulicSound, so the sound stops on the
				// first frame without rotation. A playing sound is not restarted.
				playHydraulicSound = true;
			}
		}


		private void HydraulicSound(bool enable)
		{
			if (enable)
			{
				if (!hydraulicSound.isPlaying)
				{
					hydraulicSound.Play();
				}
			}
			else
			{
				hydraulicSound.Stop();
			}

			playHydraulicSound = false;
		}

		private void StartAsphaltPlace()
		{
			rccCarControl.excavatorRotateDisable = true;

			// Parenting without keeping world position puts the prefab at its local pose relative
			// to the paver; detaching with world position kept then leaves it there while the
			// paver moves on.
			currentAsphalt = Instantiate(asphaltPrefab);
			currentAsphalt.transform.SetParent(transform, false);
			currentAsphalt.transform.SetParent(null, true);
			startAsphaltPos = transform.position;

			if (asphaltPlacer != null)
			{
				asphaltPlacer.IsPlacing = true;
			}
		}

		private void StopAsphaltPlace()
		{
			// Without this reference Update stops scaling, so the strip keeps its last length.
			currentAsphalt = null;

			rccCarControl.excavatorRotateDisable = false;

			if (asphaltPlacer != null)
			{
				asphaltPlacer.IsPlacing = false;
			}
		}
	}
}
