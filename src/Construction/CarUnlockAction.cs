/*
 * Story action that makes each listed car type available for purchase in the profile, keyed by the
 * enum name.
 */
using UnityEngine;

namespace Construction
{
    public class CarUnlockAction : MonoBehaviour, IStoryAction
    {
        [SerializeField] private CarType[] unlockCars;

        public void Action()
        {
            foreach (var carName in unlockCars)
            {
                Singleton<PlayerProfile>.Instance.UnlockCar(carName.ToString());
            }
        }
    }
}
