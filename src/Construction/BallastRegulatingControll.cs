/*
 * Moves this object along its own forward axis while a named input axis reads above 0.6, and shows
 * particle effects and a move sound only while it moves. Each frame Update reads the axis, adds to
 * the clamped offset and places the object at the start position plus that offset. The sound is
 * switched only when the moving state changes, so it is not restarted every frame. Start must
 * record the start position before the first Update.
 */
using CnControls;
using UnityEngine;

namespace Construction
{
    public class BallastRegulatingControll : MonoBehaviour
    {
        [SerializeField] private string MoveEventTag;
        [SerializeField] private float speed;
        [SerializeField] private ParticleSystem[] particles;
        [SerializeField] private AudioSource audioMove;
        
        private bool isSound;
        private bool currentSoundState;
        public float currentOffset;
        
        private float minLocationOffset = -1000f;
        private float maxLocationOffset = 1000f;
        private Vector3 startPos;

        private void Start()
        {
            startPos = this.transform.localPosition;
            currentSoundState = false;
            MoveSound(false);
        }

        private void Update()
        {
            var baseslideState = CnInputManager.GetAxis(MoveEventTag);
            isSound = false;
            // Only input above 0.6 moves the object. A negative axis value never moves it, so the
            // lower clamp is reached only if the public currentOffset is set from outside.
            if (baseslideState > 0.6f)
            {
                Effect(true);
                currentOffset = Mathf.Min(
                    Mathf.Max(currentOffset + (baseslideState * speed * Time.deltaTime), minLocationOffset),
                    maxLocationOffset);
                // The position is rebuilt from startPos, not added to the current position. It
                // follows the current forward, so rotating the object changes the path. For
                // example, with speed 2, axis 1 and deltaTime 0.02, the offset grows by 0.04 each
                // frame.
                Vector3 nextPosition = startPos + this.transform.forward * currentOffset;
                this.transform.localPosition = nextPosition;
                isSound = true;
            }
            else
            {
                Effect(false);
            }

            // Play or Stop runs only on a transition; in steady movement or rest nothing is
            // called.
            if (currentSoundState != isSound)
            {
                MoveSound(isSound);
                currentSoundState = isSound;
            }
        }

        private void Effect(bool active)
        {
            foreach (var particle in particles)
            {
                if (active)
                {
                    particle.gameObject.SetActive(true);
                    particle.Play();
                }
                else
                {
                    particle.gameObject.SetActive(false);
                    particle.Stop();
                }
            }
        }

        private void MoveSound(bool enable)
        {
            if (enable)
            {
                audioMove.Play();
            }
            else
            {
                audioMove.Stop();
            }
        }
    }
}
