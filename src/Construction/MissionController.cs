/*
 * Launches the active Contract under this object and passes mission commands to it. Shortly after
 * Start it starts the contract from the static selection fields, either by instantiating a prefab
 * as a child or by reusing a child Contract. OnFinishContract is each contract's finish callback:
 * it pays a first-time reward and destroys the contract.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Construction
{
    public class MissionController : Singleton<MissionController>
    {
        /// <summary>
        /// Read 0.2 seconds after Start to pick the mission, and read again by ReplayMission.
        /// </summary>
        public static int selectMissionIndex;
        public static GameObject selectContractPrefab = null;

        /// <summary>
        /// Set by StartContract and cleared by OnFinishContract; the properties below return null
        /// while it is null.
        /// </summary>
        Contract currentContract;

        public Contract CurrentContract { get { return currentContract; } }
        public Mission CurrentMission { get { return currentContract != null ? currentContract.CurrentMission : null; } }
        public Transform CurrentTarget { get { return currentContract != null ? currentContract.CurrentMission.CurrentTask.TargetPoint : null; } }

        void Start()
        {
            Debug.Log("Mission controller started!");
            StartCoroutine(StartContractWithDelay());
        }

        IEnumerator StartContractWithDelay()
        {
            yield return new WaitForSeconds(0.2f);
            this.StartContract(selectContractPrefab, selectMissionIndex);
        }

        public void StartContract( GameObject contractPrefab, int missionIndex)
        {
            // An existing contract is destroyed only when a new prefab replaces it; with a null
            // prefab the same child contract can be found again below and restarted.
            if (currentContract != null && contractPrefab != null)
            {
                DestroyObject(currentContract.gameObject);
                currentContract = null;
            }

            if (contractPrefab == null)
            {
                // With no prefab, a Contract already under this object starts at once; if none
                // exists, nothing starts.
                currentContract = this.GetComponentInChildren<Contract>();
                if(currentContract != null)
                    currentContract.StartMission(missionIndex, OnFinishContract);
            }
            else
            {
                var go = Instantiate(contractPrefab);
                go.transform.SetParent(transform);
                currentContract = go.GetComponent<Contract>();
                // The mission starts one frame later through DelayStartMission, not in this call.
                StartCoroutine(DelayStartMission(missionIndex));
            }
        }

        IEnumerator DelayStartMission(int missionIndex)
        {
            yield return null;
            if (currentContract != null)
                currentContract.StartMission(missionIndex, OnFinishContract);
        }

        public void ReplayMission()
        {
            currentContract.ForceInterruptContract();
            // The index is read after the interrupt, so the same mission restarts.
            StartContract(selectContractPrefab, currentContract.CurrentMissionIndex);
        }

        public void StartNextMission()
        {
            if (currentContract != null)
                currentContract.StartNextMission();
        }

        public void ForceCompleteMission()
        {
            if (currentContract != null)
                currentContract.ForceCompleteMission();
        }

        public void StartLastMission()
        {
            if (currentContract != null)
                currentContract.StartLastMission();
        }

        public void FailMission()
        {
            Singleton<PlayerProfile>.Instance.FailMission(true);

            if(Singleton<PlayerProfile>.Instance.IsAutoCompleteShow)
                Singleton<GUIController>.Instance.showScreen<ScreenAutoComplete>();
            else
                Singleton<GUIController>.Instance.showScreen<ScreenLose>();
        }

        void OnFinishContract()
        {
            var contractData = Singleton<PlayerProfile>.Instance.GetContractData(currentContract.Id);

            // The reward is paid only if the profile does not yet mark this contract finished;
            // later completions only log.
            if (!contractData.finished)
            {
                Singleton<PlayerProfile>.Instance.ChangeMoney(currentContract.Reward, true);
                Singleton<PlayerProfile>.Instance.FinishContract(currentContract.Id, true);
                Debug.Log("Contract finished for the first time!");
            }
            else
                Debug.Log("Contract finished one again!");

            // Runs on every finish, so CurrentContract stays null until StartContract runs again.
            DestroyObject(currentContract.gameObject);
            currentContract = null;
        }
    }
}
