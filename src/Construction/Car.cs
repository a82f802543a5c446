using System;
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// The mode button of a machine calls ChangeMode; the machine's own script decides what a mode does.
    /// </summary>
    public class Car : MonoBehaviour
    {
        private Action<DrivingMode> changeModeFunc;

        public void SetChangeModeFunc(Action<DrivingMode> changeModeFunc)
        {
            this.changeModeFunc = changeModeFunc;
        }

        public void ChangeMode(DrivingMode mode)
        {
            changeModeFunc?.Invoke(mode);
        }
    }
}
