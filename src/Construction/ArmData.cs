using System;
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// One arm of a machine: the lever event that moves it and its angle limits.
    /// </summary>
    [Serializable]
    public class ArmData
    {
        public string eventName;
        public Transform arm;
        public float minAngle;
        public float maxAngle;
    }
}
