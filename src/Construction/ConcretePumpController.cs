/*
 * Drives a concrete pump's tower and arms from touch-control input and starts or stops the
 * concrete pour. GUI events set a three-state value per arm through ChangeState, and Update turns
 * those states into rotation each frame while the horizontal axis spins the tower. Any movement in
 * a frame sets playHydraulicSound, which HydraulicSound reads and resets at the end of that same
 * Update, so the sound runs only while something actually moved. FillConcrete toggles the spawner
 * and the particle emitter together.
 */
using CnControls;
using UnityEngine;

namespace Construction
{
    public class ConcretePumpController : MonoBehaviour
    {
        [Header("Transform options")]
        [SerializeField]
        private ArmData[] arms;

        [SerializeField]
        private Transform towerTransform;
        [SerializeField]
        private string towerRotateAxis;

        [Header("Concrete options")]
        [SerializeField]
        private ConcreteSpawner concreteSpawner;
        [SerializeField]
        private GameObject concreteFillParticle;
        [SerializeField]
        private string concreteFillInputTag;

        [Header("Audio")]
        [SerializeField]
        private AudioSource hydraulicSound;

        private const float SPEED_ROTATE = 20.0f;

        /// <summary>
        /// One entry per arm, sized in Start to match arms; Update reads these to pick each arm's
        /// direction.
        /// </summary>
        private ManipulatorState[] states;
        /// <summary>
        /// Accumulated rotation of each arm in degrees, counted from its pose at start. It is
        /// compared against the arm's minAngle and maxAngle.
        /// </summary>
        private float[] currentRotates;
        private bool playHydraulicSound;

        private void Start()
        {
            states = new ManipulatorState[arms.Length];
            currentRotates = new float[arms.Length];

            for (int i = 0; i < arms.Length; i++)
            {
                // A per-iteration copy is needed because a C# for loop shares one i across
                // iterations, so every lambda would otherwise see arms.Length after the loop ends.
                var index = i;

                GUIController.Instance.AddEventListener(arms[i].eventName, x =>
                {
                    ChangeState(index, x);
                });

                states[i] = ManipulatorState.Zero;
                currentRotates[i] = 0.0f;
            }

            GUIController.Instance.AddEventListener(concreteFillInputTag, FillConcrete);
        }

        private void OnDestroy()
        {
            if(GUIController.IsAwake)
                GUIController.Instance.RemoveEventListener(concreteFillInputTag, FillConcrete);
        }

        /// <summary>
        /// Maps a control value to a state: below 0.4 lowers, above 0.6 raises, and the band
        /// between stops the arm. For example, 0.5 gives Zero and 0.7 gives Up.
        /// </summary>
        private void ChangeState(int index, float value)
        {
            if (value < 0.4f)
            {
                states[index] = ManipulatorState.Down;
            }
            else
            {
                if (value > 0.6f)
                {
                    states[index] = ManipulatorState.Up;
                }
                else
                    states[index] = ManipulatorState.Zero;
            }
        }

        private void Update()
        {
            float inp_hor = CnInputManager.GetAxis(towerRotateAxis);

            // The tower has no angle limit and turns in proportion to the axis value, so half
            // deflection turns at 10 degrees per second.
            if (inp_hor != 0.0f)
            {
                var euler = towerTransform.localEulerAngles;

                euler.z += SPEED_ROTATE * inp_hor * Time.deltaTime;

                towerTransform.localEulerAngles = euler;

                playHydraulicSound = true;
            }

            // Arms in the Zero state are skipped, so they keep their last pose.
            for (int i = 0; i < states.Length; i++)
            {
                switch (states[i])
                {
                    case ManipulatorState.Up:
                        ArmRotate(SPEED_ROTATE, arms[i].arm, arms[i].minAngle, arms[i].maxAngle, ref currentRotates[i]);
                        break;
                    case ManipulatorState.Down:
                        ArmRotate(-SPEED_ROTATE, arms[i].arm, arms[i].minAngle, arms[i].maxAngle, ref currentRotates[i]);
                        break;
                }
            }

            HydraulicSound(playHydraulicSound);
        }

        private void ArmRotate(float factor,Transform armTransform, float minAngle, float maxAngle, ref float currentAngle)
        {
            // The limit is checked before the step, so the tracked angle can pass a limit by at
            // most one frame's step. With maxAngle 30, current 29.9 and a 0.4 step, it ends at
            // 30.3 and then stops rising.
            if(factor > 0.0001f && currentAngle < maxAngle ||
                factor < -0.0001f && currentAngle > minAngle)
            {
                var rotate = factor * Time.deltaTime;
                currentAngle += rotate;
                var quat = Quaternion.AngleAxis(rotate, Vector3.right);
                armTransform.localRotation *= quat;

                playHydraulicSound = true;
            }
        }

        /// <summary>
        /// Play is called only when the clip is not already playing, so holding a control does not
        /// restart it every frame.
        /// </summary>
        private void HydraulicSound(bool enable)
        {
            if (enable)
            {
                if (!hydraulicSound.isPlaying)
                    hydraulicSound.Play();
            }
            else
                hydraulicSound.Stop();

            // Resetting the flag here means a later frame plays sound only if something sets it
            // again.
            playHydraulicSound = false;
        }

        /// <summary>
        /// A value above 0.5 starts the pour, and anything else ends it. Starting turns on the
        /// spawner before the emitter, while ending reverses that order.
        /// </summary>
        public void FillConcrete(float value)
        {
            if (value > 0.5f)
            {
                Debug.Log("Start fill");
                concreteSpawner.StartConcreteFill();
                var component = concreteFillParticle.gameObject.GetComponent<EllipsoidParticleEmitter>();
                component.emit = true;
            }
            else
            {
                Debug.Log("End fill");
                var component = concreteFillParticle.gameObject.GetComponent<EllipsoidParticleEmitter>();
                component.emit = false;
                concreteSpawner.EndConcreteFill();
            }
        }
    }
}
