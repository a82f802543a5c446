/*
 * Drops concrete pieces while filling is on. StartConcreteFill and EndConcreteFill switch a flag,
 * and Update adds frame time until the interval is reached.
 */
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// While filling, drops one piece of concrete at its own position every interval.
    /// </summary>
    public class ConcreteSpawner : MonoBehaviour
    {
        [SerializeField] private GameObject concretePrefab;
        [SerializeField] private float interval = 0.2f;

        private bool isFilling;
        private float fillTime;

        public void StartConcreteFill()
        {
            isFilling = true;
        }

        public void EndConcreteFill()
        {
            isFilling = false;
            // The reset makes the next fill wait a full interval before its first piece.
            fillTime = 0f;
        }

        void Update()
        {
            if (!isFilling)
            {
                return;
            }
            fillTime += Time.deltaTime;
            if (fillTime >= interval)
            {
                // Subtracting keeps the remainder: with an interval of 0.2 and 0.25 summed, 0.05
                // carries over. Only one piece falls per frame.
                fillTime -= interval;
                GameObject concrete = Instantiate(concretePrefab);
                concrete.transform.position = transform.position;
            }
        }
    }
}
