using UnityEngine;

namespace Construction
{
    /// <summary>
    /// The paver's auger: it spins about its local x axis while placing.
    /// </summary>
    public class PlacerMech : MonoBehaviour
    {
        [SerializeField] private float speed = 180f;

        public bool IsPlacing { get; set; }

        void Update()
        {
            if (IsPlacing)
            {
                transform.Rotate(Vector3.right, speed * Time.deltaTime);
            }
        }
    }
}
