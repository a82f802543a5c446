/*
 * Stores contract settings in a ScriptableObject. Each entry's missionSprites count sets how many
 * mission buttons MissionsGUI makes, and its prefab holds the missions.
 */
using System;
using UnityEngine;

namespace Construction
{
    [Serializable]
    public class ContractConfig
    {
        public int id;
        public string contractName;
        public Sprite sprite;
        public CarType[] needCars;
        public GameObject contractPrefab;
        public Sprite[] missionSprites;
    }

    public class ContractsConfig : ScriptableObject
    {
        public ContractConfig[] contracts;
    }
}
