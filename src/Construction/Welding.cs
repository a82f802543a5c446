/*
 * Welding marks the welding head and refers to a WeldingControl. WeldingControl starts or stops
 * the sparks and the welding sound together from one bool.
 */
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// Marks the welding head that welding zones react to.
    /// </summary>
    public class Welding : MonoBehaviour
    {
        public WeldingControl weldingControl;
    }

    public class WeldingControl : MonoBehaviour
    {
        [SerializeField] private ParticleSystem sparks;
        [SerializeField] private AudioSource weldingSound;

        public void StartWelding(bool start)
        {
            if (start)
            {
                sparks.Play();
                weldingSound.Play();
            }
            else
            {
                sparks.Stop();
                weldingSound.Stop();
            }
        }
    }
}
