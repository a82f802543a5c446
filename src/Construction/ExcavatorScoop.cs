/*
 * Runs the bucket through a load cycle: tilted past 130 degrees it is raised, then curled below 85
 * it takes a load, and tilted past 95 it releases the load and returns to the start. The two
 * checks share the state field and return true only on the frame a load is taken or released.
 */
using Construction;
using UnityEngine;

namespace Construction
{
    public class ExcavatorScoop : ScoopControl
    {

        private const float ANGLE_FOR_UPPED=130;
        private const float ANGLE_FOR_FILLED = 85;
        private const float ANGLE_FOR_DOWNED=95;

        private ScoopState state;

        public ParticleSystem groundParticle;

        /// <summary>
        /// 버킷이 적정 각도에 도달하였는가?
        /// </summary>
        protected override bool CheckForReceiveContent()
        {
            // Crossing local right with world up gives a horizontal direction. The angle from it
            // to local up runs 0 to 180, and is 90 when local up is vertical.
            Vector3 perpendicularToScoopFromUp = Vector3.Cross(transform.right, Vector3.up);
            float angle = Vector3.Angle(perpendicularToScoopFromUp, transform.up);
            if(state == ScoopState.Initialed && angle>ANGLE_FOR_UPPED)
            {
                state = ScoopState.Upped;
            }
            if (state== ScoopState.Upped && angle < ANGLE_FOR_FILLED)
            {
                state = ScoopState.Filled;
                return true;
            }
            return false;
        }

        protected override bool CheckForGiveContent()
        {
            Vector3 perpendicularToScoopFromUp = Vector3.Cross(transform.right, Vector3.up);
            float angle = Vector3.Angle(perpendicularToScoopFromUp, transform.up);
            // Only a filled bucket can release its load, so a raised but empty bucket never
            // triggers this.
            if (state == ScoopState.Filled && angle > ANGLE_FOR_DOWNED)
            {
                state = ScoopState.Initialed;
                return true;
            }
            return false;
        }

        protected override void OnEmpty()
        {
            groundParticle.Play();
        }
    }
}
