/*
 * Operates a truck crane: a rotating tower, a boom that tilts along with a piston, telescoping
 * sections and a hook on a cable. Three GUI events set three-state values, and Update turns them
 * into movement each frame, while a fixed input axis turns the tower. Movable parts are placed at
 * the local position captured in Start plus a clamped offset, so Start must run before any move.
 * After the moves, the cable line is redrawn each frame from hookBase to the hook.
 */
using CnControls;
using UnityEngine;

namespace Construction
{
    public class CraneAutoController : MonoBehaviour
    {
        [SerializeField]
        private Transform basePart;
        [SerializeField]
        private Transform partFirst;
        [SerializeField]
        private Transform partSecond;
        [SerializeField]
        private Transform partThird;
        [SerializeField]
        private Transform partFourth;
        [SerializeField]
        private Transform hook;
        [SerializeField]
        private Transform hookBase;
        [SerializeField]
        private Transform regulator;
        [SerializeField]
        private Transform pistonLarge;
        [SerializeField]
        private GameObject physicHook;

        /// <summary>
        /// These are serialized, so values set in the inspector replace the initializers shown
        /// here.
        /// </summary>
        [SerializeField]
        float MOVE_SPEED = 3.0f;
        [SerializeField]
        float TOWER_MOVE_SPEED = 20.0f;
        [SerializeField]
        float PART_FIRST_ROTATE_SPEED = 20.0f;
        [SerializeField]
        float PART_FIRST_MAX_ANGLE = 40.0f;
        [SerializeField]
        float PART_FIRST_MIN_ANGLE = 0.0f;
        [SerializeField]
        float PART2_MAX_POSITION = 2.5f;
        [SerializeField]
        float PART_MIN_POSITION = 0.0f;
        [SerializeField]
        float PART_MAX_POSITION = 6.5f;
        [SerializeField]
        float HOOK_MIN_POSITION = -10.0f;
        [SerializeField]
        float HOOK_MAX_POSITION = 0.0f;

        [SerializeField]
        string partFisrtEvent;
        [SerializeField]
        string partSecondEvent;
        [SerializeField]
        string partThirdEvent;

        /// <summary>
        /// Every state starts at Zero, so nothing moves until the first event arrives.
        /// </summary>
        ManipulatorState firstManipulatorState = ManipulatorState.Zero;
        ManipulatorState secondManipulatorState = ManipulatorState.Zero;
        ManipulatorState thirdManipulatorState = ManipulatorState.Zero;
        
        /// <summary>
        /// Tracked boom and piston angles in degrees from the start pose, accumulated in
        /// PartFirstRotate.
        /// </summary>
        float currentPartFirstAngle;
        float currentPistonLargeAngle;
        /// <summary>
        /// Each offset is added to the matching start location below, and the telescoping offsets
        /// use the y or z component depending on the car type.
        /// </summary>
        Vector3 currentPartSecondOffset;
        Vector3 currentPartThirdOffset;
        Vector3 currentPartFourthOffset;
        Vector3 currentHookOffset;
        Vector3 currentPistonLargeOffset;
        
        Vector3 startPartFirstLocation;
        Vector3 startPartSecondLocation;
        Vector3 startPartThirdLocation;
        Vector3 startPartFourthLocation;
        Vector3 startHookLocation;
        Vector3 startPistonLargeLocation;

        LineRenderer cableLine;

        // Use this for initialization
        void Start()
        {
            // Events map to movements: the first tilts the boom, the second extends the sections,
            // and the third moves the hook.
            GUIController.Instance.AddEventListener(partFisrtEvent, FirstChangeState);
            GUIController.Instance.AddEventListener(partSecondEvent, SecondChangeState);
            GUIController.Instance.AddEventListener(partThirdEvent, ThirdChangeState);

            startPartFirstLocation = partFirst.localPosition;
            startPartSecondLocation = partSecond.localPosition;
            startPartThirdLocation = partThird.localPosition;
            startPartFourthLocation = partFourth.localPosition;
            startHookLocation = hook.localPosition;
            startPistonLargeLocation = pistonLarge.localPosition;

            cableLine = GetComponent<LineRenderer>();

            currentPartFirstAngle = 0;
            currentPistonLargeAngle = 0;

            // The physical hook is moved under the car while keeping its world position, so it no
            // longer follows this object. OnDestroy therefore destroys it explicitly.
            if (physicHook != null)
                physicHook.transform.SetParent(CarController.Instance.transform, true);
        }

        void OnDestroy()
        {
            if(physicHook != null)
                DestroyObject(physicHook);
        }

        // Update is called once per frame
        void Update()
        {
            // Only the sign of the axis matters, so any deflection turns the tower at the full
            // TOWER_MOVE_SPEED.
            float inp_hor = CnInputManager.GetAxis("CraneAutoHorizontal");

            if (inp_hor > 0.0f)
                basePart.Rotate(Vector3.up, TOWER_MOVE_SPEED * Time.deltaTime);
            else if (inp_hor < 0.0f)
                basePart.Rotate(Vector3.down, TOWER_MOVE_SPEED * Time.deltaTime);

            switch (firstManipulatorState)
            {
                case ManipulatorState.Up:
                    PartFirstRotate(1.0f);
                    break;
                case ManipulatorState.Down:
                    PartFirstRotate(-1.0f);
                    break;
            }

            // All three sections get the same increment but are clamped on their own. Holding Up
            // for one second at speed 3 leaves the second section at 2.5 and the third and fourth
            // at 3.0.
            switch (secondManipulatorState)
            {
                case ManipulatorState.Up:
                    PartSecondMove(MOVE_SPEED * Time.deltaTime);
                    PartThirdMove(MOVE_SPEED * Time.deltaTime);
                    PartFourthMove(MOVE_SPEED * Time.deltaTime);
                    break;
                case ManipulatorState.Down:
                    PartSecondMove(-MOVE_SPEED * Time.deltaTime);
                    PartThirdMove(-MOVE_SPEED * Time.deltaTime);
                    PartFourthMove(-MOVE_SPEED * Time.deltaTime);
                    break;
            }

            switch (thirdManipulatorState)
            {
                case ManipulatorState.Up:
                    HookMove(MOVE_SPEED * Time.deltaTime);
                    break;
                case ManipulatorState.Down:
                    HookMove(-MOVE_SPEED * Time.deltaTime);
                    break;
            }

            UpdateCable();
        }

        /// <summary>
        /// Uses the same 0.4 and 0.6 thresholds as the other two handlers: below the lower one
        /// lowers, above the upper one raises, and the band between stops.
        /// </summary>
        void FirstChangeState(float value)
        {
            if (value < 0.4f)
            {
                firstManipulatorState = ManipulatorState.Down;
            }
            else
            {
                if (value > 0.6f)
                {
                    firstManipulatorState = ManipulatorState.Up;
                }
                else
                    firstManipulatorState = ManipulatorState.Zero;
            }
        }

        void SecondChangeState(float value)
        {
            if (value < 0.4f)
            {
                secondManipulatorState = ManipulatorState.Down;
            }
            else
            {
                if (value > 0.6f)
                {
                    secondManipulatorState = ManipulatorState.Up;
                }
                else
                    secondManipulatorState = ManipulatorState.Zero;
            }
        }

        void ThirdChangeState(float value)
        {
            if (value < 0.4f)
            {
                thirdManipulatorState = ManipulatorState.Down;
            }
            else
            {
                if (value > 0.6f)
                {
                    thirdManipulatorState = ManipulatorState.Up;
                }
                else
                    thirdManipulatorState = ManipulatorState.Zero;
            }
        }

        /// <summary>
        /// The direction is +1 or -1.
        /// </summary>
        void PartFirstRotate(float direction)
        {
            // A step is dropped instead of clamped when it would cross a limit, so the boom stops
            // short. With the current angle at 39.8 and a 0.4 step, the next angle is 40.2, which
            // is above 40, so the boom stays at 39.8.
            var incrementValue = PART_FIRST_ROTATE_SPEED * Time.deltaTime * direction;
            var nextAngle = currentPartFirstAngle + incrementValue;

            // The piston turns at a fixed 28 degrees per second times direction, independent of
            // PART_FIRST_ROTATE_SPEED.
            var incrementValueSecond = 0.05f * 560.0f * Time.deltaTime * direction;
            var nextAngleSecond = currentPistonLargeAngle + incrementValueSecond;

            if (nextAngle > PART_FIRST_MAX_ANGLE || nextAngle < PART_FIRST_MIN_ANGLE)
            {
                incrementValue = 0.0f;
            }

            // The piston step is zeroed when the boom's next angle would exceed the maximum or the
            // piston's own next angle would fall below the minimum.
            if (nextAngle > PART_FIRST_MAX_ANGLE || nextAngleSecond < PART_FIRST_MIN_ANGLE)
            {
                incrementValueSecond = 0.0f;
            }
            
            // The tracked angles advance by the same possibly zeroed amounts that are applied to
            // the transforms, so they stay in step with the actual rotation.
            currentPartFirstAngle += incrementValue;
            currentPistonLargeAngle += incrementValueSecond;

            partFirst.Rotate(Vector3.left, incrementValue);
            pistonLarge.Rotate(Vector3.left, incrementValueSecond);
        }

        void PartSecondMove(float incrementPos)
        {
            // The extension axis depends on the car type: y for CraneAutoWithSphere, and z
            // otherwise.
            if(CarController.Instance.CurrentCarType == CarType.CraneAutoWithSphere)
            {
                currentPartSecondOffset.y = Mathf.Clamp(currentPartSecondOffset.y + incrementPos, PART_MIN_POSITION, PART2_MAX_POSITION);

            }
            else
            {
                currentPartSecondOffset.z = Mathf.Clamp(currentPartSecondOffset.z + incrementPos, PART_MIN_POSITION, PART2_MAX_POSITION);
            }

            // The position is rebuilt from the start location each time, so offsets never
            // compound.
            partSecond.localPosition = startPartSecondLocation + currentPartSecondOffset;
        }

        void PartThirdMove(float incrementPos)
        {
            if (CarController.Instance.CurrentCarType == CarType.CraneAutoWithSphere)
            {
                currentPartThirdOffset.y = Mathf.Clamp(currentPartThirdOffset.y + incrementPos, PART_MIN_POSITION, PART_MAX_POSITION);
            }
            else
            {
                currentPartThirdOffset.z = Mathf.Clamp(currentPartThirdOffset.z + incrementPos, PART_MIN_POSITION, PART_MAX_POSITION);
            }

            partThird.localPosition = startPartThirdLocation + currentPartThirdOffset;
        }

        void PartFourthMove(float incrementPos)
        {
            if (CarController.Instance.CurrentCarType == CarType.CraneAutoWithSphere)
            {
                currentPartFourthOffset.y = Mathf.Clamp(currentPartFourthOffset.y + incrementPos, PART_MIN_POSITION, PART_MAX_POSITION);
            }
            else
            {
                currentPartFourthOffset.z = Mathf.Clamp(currentPartFourthOffset.z + incrementPos, PART_MIN_POSITION, PART_MAX_POSITION);
            }

            partFourth.localPosition = startPartFourthLocation + currentPartFourthOffset;
            
        }

        void HookMove(float incrementPos)
        {
            // Lowering is allowed only while the hook is more than 0.3 units above or below the
            // regulator in world y, while raising is always allowed. A zero increment moves
            // nothing.
            if ((incrementPos < 0.0f && Mathf.Abs(hook.position.y - regulator.position.y) > 0.3f) || incrementPos > 0.0f)
            {
                // The offset stays within HOOK_MIN_POSITION and HOOK_MAX_POSITION, from -10 up to
                // 0 by default.
                currentHookOffset.y = Mathf.Clamp(currentHookOffset.y + incrementPos, HOOK_MIN_POSITION, HOOK_MAX_POSITION);

                hook.localPosition = startHookLocation + currentHookOffset;
            }
        }

        void UpdateCable()
        {
            // The LineRenderer is optional, and without one no cable is drawn.
            if(cableLine != null)
            {
                // Two points per frame give a straight cable between the current world positions
                // of hookBase and the hook.
                cableLine.positionCount = 2;

                cableLine.SetPositions(new Vector3[] { hookBase.position, hook.position });
            }
        }
    }
}
