/*
 * Sets up one mission button for a given contract and mission index, locking it when the index is
 * past the contract's highest unlocked mission and level locking is on. A click plays a camera
 * audio source and then passes the mission index to the stored callback.
 */
using GM.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Construction
{
    // button displayed in the missions display GUI
    public class MissionButton : MonoBehaviour
    {
        [SerializeField]
        private Image lockImage;
        [SerializeField]
        private Image missionImage;
        [SerializeField]
        private Button missionButton;
        [SerializeField]
        private Text caption;

        /// <summary>
        /// Both start at -1 until Init sets them, and Start reads them, so Init must come first.
        /// </summary>
        private int index = -1;
        private int contractId = -1;
        private Sprite missionIcon;
        private Action<int> onClick;

        void Start()
        {
            ContractData data = PlayerProfile.Instance.GetContractData(contractId);
            // For example, if maxUnlockedMission is 2, indexes 0 to 2 stay open and index 3 is
            // locked. Unlike contracts, missing data leaves the button unlocked.
            if (data != null && index > data.maxUnlockedMission)
            {
                if (GameManager.Instance.IsLockLevels)
                {
                    lockImage.gameObject.SetActive(true);
                    missionButton.interactable = false;
                }
            }
            // The index is zero-based, so index 0 shows as mission 1.
            caption.text = LocalizationService.Instance.GetTextByKey("missionNameText") + " " + (index + 1);
            missionImage.sprite = missionIcon;
            missionButton.onClick.AddListener(() => Camera.main.GetComponentInChildren<AudioSource>().Play());
            missionButton.onClick.AddListener(Click);
        }

        public void Init(int contractId, int missionIndex, Sprite levelIcon, Action<int> onClick)
        {
            index = missionIndex;
            this.contractId = contractId;
            this.onClick = onClick;
            missionIcon = levelIcon;
        }

        public void Click()
        {
            if (onClick != null)
            {
                onClick(index);
            }
        }
    }
}
