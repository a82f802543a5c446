/*
 * Drives a rail machine. A horizontal input axis moves the whole object along its forward axis,
 * with the offset clamped to limits that SetOffsetLimits can change. Two GUI controls raise or
 * lower the bases and slide the head sideways. GUI events turn a 0 to 1 value into three states,
 * and Update applies movement each frame at 0.2 units per second per part. The move and hydraulic
 * sounds are switched only when their state changes. Raising the bases to the top calls Victory on
 * the task.
 */
using CnControls;
using UnityEngine;

namespace Construction
{
    public class TrainControl : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily by the instance getter using FindObjectOfType. It stays null if no
        /// TrainControl is in the scene.
        /// </summary>
        private static TrainControl _instance;
        
        public float currentOffset;
        
        [SerializeField] private string inputAxesName;
        [SerializeField] private string BasesEventTag;
        [SerializeField] private string HeadEventTag;
        [SerializeField] private float speed;
        
        [SerializeField] private Transform bases, head;
        
        /// <summary>
        /// Default travel limits, in place until SetOffsetLimits replaces them.
        /// </summary>
        private float minLocationOffset = -1000f;
        private float maxLocationOffset = 1000f;
        
        /// <summary>
        /// Set by the GUI listeners and read each frame in Update. Zero means the part does not
        /// move.
        /// </summary>
        private ManipulatorState basesManipulatorState = ManipulatorState.Zero;
        private ManipulatorState headManipulatorState = ManipulatorState.Zero;
        
        [Header("Audio")]
        private bool playHydraulicSound;
        private bool playMoveSound;
        
        private bool currentHydraulicStatus;
        private bool currentMoveStatus;
        
        [SerializeField] private AudioSource hydraulicSound, MoveSound;

        /// <summary>
        /// The scene search runs again on each access while no instance is found.
        /// </summary>
        public static TrainControl instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TrainControl>();
                }
                
                return _instance;
            }
        }

        private Vector3 startPos;
        private Vector3 startBasesPosition, startHeadPosition;
        private Vector3 currentBasesPosition, currentHeadPosition;

        /// <summary>
        /// The new limits apply on the next frame with input. An offset already outside them stays
        /// until the axis moves it.
        /// </summary>
        public void SetOffsetLimits(float minOffset, float maxOffset)
        {
            minLocationOffset = minOffset;
            maxLocationOffset = maxOffset;
        }

        /// <summary>
        /// Start positions are recorded before any movement, because every move is built as a start
        /// position plus an accumulated offset.
        /// </summary>
        void Start()
        {
            startPos = this.transform.localPosition;
            startBasesPosition = bases.localPosition;
            startHeadPosition = head.localPosition;
            
            // The GUI controller calls these listeners with the control value whenever it raises
            // the tagged events.
            Singleton<GUIController>.Instance.AddEventListener(BasesEventTag, BasesChangeState);
            Singleton<GUIController>.Instance.AddEventListener(HeadEventTag, HeadChangeState);
            
            currentHydraulicStatus = false;
            currentMoveStatus = false;
            MoveAgregatSound(false);
            HydraulicSound(false);
        }
        
        /// <summary>
        /// Below 0.4 is Down, above 0.6 is Up, and 0.4 to 0.6 inclusive is a dead zone. For
        /// example, 0.5 gives Zero.
        /// </summary>
        void BasesChangeState(float value)
        {
            if (value < 0.4f)
            {
                basesManipulatorState = ManipulatorState.Down;
            }
            else if (value > 0.6f)
            {
                basesManipulatorState = ManipulatorState.Up;
            }
            else
            {
                basesManipulatorState = ManipulatorState.Zero;
            }
        }
        
        void HeadChangeState(float value)
        {
            if (value < 0.4f)
            {
                headManipulatorState = ManipulatorState.Down;
            }
            else if (value > 0.6f)
            {
                headManipulatorState = ManipulatorState.Up;
            }
            else
            {
                headManipulatorState = ManipulatorState.Zero;
            }
        }

        void Update()
        {
            var axisState = CnInputManager.GetAxis(inputAxesName);
            playMoveSound = false;
            playHydraulicSound = false;
            
            // Movement needs the axis beyond ±0.6 in either direction.
            if (axisState < -0.6f || axisState > 0.6f)
            {
                // For example, speed 3, axis -1 and deltaTime 0.02 lower the offset by 0.06, but
                // never below minLocationOffset or above maxLocationOffset.
                currentOffset = Mathf.Min(Mathf.Max(currentOffset + (axisState * speed * Time.deltaTime),
                    minLocationOffset), maxLocationOffset);
                Vector3 nextPosition = startPos + this.transform.forward * currentOffset;
                this.transform.localPosition = nextPosition;
                playMoveSound = true;
            }

            // Zero has no case, so the part stays put and its hydraulic flag stays false.
            switch (basesManipulatorState)
            {
                case ManipulatorState.Up:
                    MoveBase(0.2f * Time.deltaTime);
                    break;
                
                case ManipulatorState.Down:
                    MoveBase(-0.2f * Time.deltaTime);
                    break;
            }
            
            switch (headManipulatorState)
            {
                case ManipulatorState.Up:
                    MoveHead(0.2f * Time.deltaTime);
                    break;
                
                case ManipulatorState.Down:
                    MoveHead(-0.2f * Time.deltaTime);
                    break;
            }

            if (currentMoveStatus != playMoveSound)
            {
                MoveAgregatSound(playMoveSound);
                currentMoveStatus = playMoveSound;
            }
            
            if (currentHydraulicStatus != playHydraulicSound)
            {
                HydraulicSound(playHydraulicSound);
                currentHydraulicStatus = playHydraulicSound;
            }

        }

        /// <summary>
        /// The bases' y offset from start is clamped to between -1.5 and 1.
        /// </summary>
        public void MoveBase(float incrementPos)
        {
            currentBasesPosition.y = Mathf.Min(Mathf.Max(currentBasesPosition.y + incrementPos, -1.5f), 1f);
            bases.localPosition = startBasesPosition + currentBasesPosition;
            // Copies the head's current local y into startHeadPosition, so the next MoveHead keeps
            // that height instead of the one recorded at Start.
            startHeadPosition.y = head.localPosition.y;
            playHydraulicSound = true;

            // At the top, Victory fires and y drops to 0.8. For example, y 0.998 plus 0.004 clamps
            // to 1 and calls Victory, then the next Up frame moves from 0.8 to 0.804.
            if (currentBasesPosition.y >= 1f)
            {
                TaskWTW.instance.Victory();
                currentBasesPosition.y = 0.8f;
            }
        }
        
        public void MoveHead(float incrementPos)
        {
            // The head's x offset from start is clamped to between -1 and 1.
            currentHeadPosition.x = Mathf.Min(Mathf.Max(currentHeadPosition.x + incrementPos, -1f), 1f);
            head.localPosition = startHeadPosition + currentHeadPosition;
            playHydraulicSound = true;
        }

        private void HydraulicSound(bool enable)
        {
            if (enable)
            {
                hydraulicSound.Play();
            }
            else
            {
                hydraulicSound.Stop();
            }
        }
        
        private void MoveAgregatSound(bool enable)
        {
            if (enable)
            {
                MoveSound.Play();
            }
            else
            {
                MoveSound.Stop();
            }
        }

    }
}
