using UnityEngine;
using UnityEngine.SceneManagement;

namespace Construction
{
    /// <summary>
    /// Shows one button per mission of the open contract; a press starts that mission in the game scene.
    /// </summary>
    public class MissionsGUI : MonoBehaviour
    {
        [SerializeField] private GameObject missionButtonPrefab;

        private ContractConfig contractConfig;

        public void Init(ContractConfig contractConfig)
        {
            this.contractConfig = contractConfig;
            // The buttons of a contract opened before are replaced.
            foreach (var button in GetComponentsInChildren<MissionButton>(true))
            {
                Destroy(button.gameObject);
            }
            for (int i = 0; i < contractConfig.missionSprites.Length; i++)
            {
                GameObject missionGO = Instantiate(missionButtonPrefab);
                missionGO.transform.SetParent(transform, false);
                missionGO.GetComponent<MissionButton>().Init(contractConfig.id, i, contractConfig.missionSprites[i], StartMission);
            }
        }

        private void StartMission(int missionIndex)
        {
            MissionController.selectContractPrefab = contractConfig.contractPrefab;
            MissionController.selectMissionIndex = missionIndex;
            SceneManager.LoadScene(GameManager.GAME_SCENE_NAME);
        }
    }
}
