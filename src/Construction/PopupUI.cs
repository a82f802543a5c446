using System.Linq;
using GM.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Construction
{
    public class PopupUI : MonoBehaviour
    {
        [SerializeField] private Text messageText;

        public void Show(string message)
        {
            messageText.text = message;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Names the contract and the cars it needs that the player has not bought.
        /// </summary>
        public void Show(ContractConfig contractConfig)
        {
            var missingCars = contractConfig.needCars.Where(car => !PlayerProfile.Instance.IsCarPurchased(car.ToString()));
            Show(LocalizationService.Instance.GetTextByKey(contractConfig.contractName) + ": " + string.Join(", ", missingCars));
        }
    }
}
