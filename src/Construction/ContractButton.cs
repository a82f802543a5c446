/*
 * Sets up one contract button in the contracts menu from the values passed to Init, and locks the
 * button when the player has not unlocked that contract and level locking is on. Clicks play a
 * camera audio source and then report the contract through the stored callback.
 */
using System;
using GM.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Construction
{
    // button that appears int the contracts GUI
    public class ContractButton : MonoBehaviour {

        [SerializeField]
        private Image lockImage;
        [SerializeField]
        private Image contractImage;
        [SerializeField]
        private Button contractButton;
        [SerializeField]
        private Text caption;

        /// <summary>
        /// Set only through Init. Start reads config.id, so Init must run before this component's
        /// Start.
        /// </summary>
        private ContractConfig config;
        private Sprite contractIcon;
        private Action<ContractConfig> onClick;
	
        void Start ()
        {
            ContractData data = PlayerProfile.Instance.GetContractData(config.id);
            // A contract with no saved data counts as locked, just like one flagged locked.
            if (data == null || data.locked)
            {
                if (GameManager.Instance.IsLockLevels)
                {
                    lockImage.gameObject.SetActive(true);
                    contractButton.interactable = false;
                }
            }
            caption.text = LocalizationService.Instance.GetTextByKey(config.contractName);
            contractImage.sprite = contractIcon;
            // Listeners run in the order added, so the sound starts before Click passes the
            // contract on.
            contractButton.onClick.AddListener(() => Camera.main.GetComponentInChildren<AudioSource>().Play());
            contractButton.onClick.AddListener(Click);
        }

        public void Init(ContractConfig config, Sprite levelIcon, Action<ContractConfig> onClick)
        {
            this.config = config;
            this.onClick = onClick;
            contractIcon = levelIcon;
        }

        public void Click()
        {
            if (onClick != null)
            {
                onClick(config);
            }
        }
    }
}
