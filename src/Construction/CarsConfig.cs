/*
 * Lists machines in a ScriptableObject asset; each entry pairs a name, cost and sprite with its
 * CarType.
 */
using System;
using UnityEngine;

namespace Construction
{
    [Serializable]
    public class CarConfig
    {
        public string name;
        public int cost;
        public Sprite sprite;
        public CarType carType;
    }

    public class CarsConfig : ScriptableObject
    {
        public CarConfig[] cars;
    }
}
