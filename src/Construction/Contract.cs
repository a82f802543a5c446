/*
 * Steps through the missions under a contract prefab. StartMission gives the current mission
 * OnMissionComplete as its callback. That handler saves progress in the player profile, then
 * starts the next mission, or after the last one calls the contract's finish callback. Awake must
 * collect the missions before any start call, because CurrentMission indexes that array. Skipping
 * and jumping interrupt the running mission first, so its callback is cleared before another
 * mission starts.
 */
using System;
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// The root of a contract prefab; its missions are the Mission components under it, in order.
    /// </summary>
    public class Contract : MonoBehaviour
    {
        [SerializeField] private int id;
        [SerializeField] private int reward;

        private Mission[] missions;
        private int currentMissionIndex;
        private Action onFinishContract;

        public int Id => id;
        public int Reward => reward;
        public int CurrentMissionIndex => currentMissionIndex;
        public Mission CurrentMission => missions[currentMissionIndex];

        void Awake()
        {
            // true includes inactive missions.
            missions = GetComponentsInChildren<Mission>(true);
        }

        public void StartMission(int index, Action onFinishContract)
        {
            this.onFinishContract = onFinishContract;
            currentMissionIndex = index;
            CurrentMission.StartMission(index, OnMissionComplete);
        }

        public void StartNextMission()
        {
            // With 2 missions and index 1, this does nothing.
            if (currentMissionIndex + 1 < missions.Length)
            {
                CurrentMission.Interrupt();
                StartMission(currentMissionIndex + 1, onFinishContract);
            }
        }

        public void StartLastMission()
        {
            CurrentMission.Interrupt();
            // With 2 missions this jumps to index 1.
            StartMission(missions.Length - 1, onFinishContract);
        }

        public void ForceCompleteMission()
        {
            CurrentMission.ForceComplete();
        }

        public void ForceInterruptContract()
        {
            CurrentMission.Interrupt();
        }

        /// <summary>
        /// A completed mission is saved, then the next one starts; after the last the contract is finished.
        /// </summary>
        private void OnMissionComplete()
        {
            // Progress is saved before the next mission starts.
            Singleton<PlayerProfile>.Instance.FinishMission(id, currentMissionIndex);
            if (currentMissionIndex + 1 < missions.Length)
            {
                StartMission(currentMissionIndex + 1, onFinishContract);
            }
            else
            {
                onFinishContract?.Invoke();
            }
        }
    }
}
