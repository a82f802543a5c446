using UnityEngine;

namespace Construction
{
    /// <summary>
    /// Sits on the car the player drives.
    /// </summary>
    public class CarController : Singleton<CarController>
    {
        [SerializeField] private CarType carType;

        public CarType CurrentCarType => carType;
    }
}
