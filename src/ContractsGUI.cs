/*
 * Fills the contracts menu with one button per configured contract and raises the ContractsOpened
 * story event. A chosen contract must pass two checks before its missions menu opens. Its id must
 * be 0, 1 or 2, and when level locking is on, every car it needs must be purchased. If a check
 * fails, a popup is shown instead.
 */
using Construction;
using UnityEngine;

// controller for GUI with contracs showing
public class ContractsGUI : MonoBehaviour
{
    [SerializeField]
    private GameObject contractButtonPrefab;
    [SerializeField]
    private ContractsConfig contractsConfig;
    [SerializeField]
    private GameObject missionsMenu;
    [SerializeField]
    private MissionsGUI missionsGuiControl;
    [SerializeField]
    private PopupUI popupUI;
    [SerializeField]
    private PopupUI popupTextUI;

    // Use this for initialization
    public void Start()
    {
        GenerateContracts();
        Singleton<StoryController>.Instance.RaiseEvent(StoryEvent.ContractsOpened);
    }

    public void OpenContract(ContractConfig contractConfig)
    {
        // Any other id shows the text popup and never reaches the car check.
        if (contractConfig.id != 0 && contractConfig.id != 1 && contractConfig.id != 2)
        {
            ShowPopup();
            return;
        }
        // The car requirement is checked only when GameManager locks levels, so debug builds skip
        // it.
        if (!IsAllCarsExist(contractConfig) && GameManager.Instance.IsLockLevels)
        {
            ShowPopup(contractConfig);
            return;
        }

        Debug.Log("Open contract with id=" + contractConfig.id);
        if (missionsMenu != null)
        {
            missionsMenu.SetActive(true);
        }
        if (missionsGuiControl != null)
        {
            missionsGuiControl.Init(contractConfig);
        }
    }

    /// <summary>
    /// Generate the contract buttons from contracts config.
    /// </summary>
    public void GenerateContracts()
    {
        foreach (ContractConfig item in contractsConfig.contracts)
        {
            GameObject contractGO = Instantiate(contractButtonPrefab);
            // Passing false keeps the button's local layout values, so it lays out under this
            // object rather than keeping world placement.
            contractGO.transform.SetParent(transform, false);
            // OpenContract is passed as the click callback, so each button reports its own config
            // back here.
            contractGO.GetComponent<ContractButton>().Init(item, item.sprite, OpenContract);
        }
    }

    public void ShowPopup(ContractConfig contractConfig)
    {
        if (popupUI != null)
        {
            popupUI.Show(contractConfig);
        }
    }

    public void ShowPopup()
    {
        if (popupTextUI != null)
        {
            popupTextUI.Show("Coming Soon");
        }
    }

    private bool IsAllCarsExist(ContractConfig contractConfig)
    {
        // Purchases are looked up by the enum value's name. An empty needCars list passes.
        foreach (CarType carType in contractConfig.needCars)
        {
            if (!PlayerProfile.Instance.IsCarPurchased(carType.ToString()))
            {
                return false;
            }
        }
        return true;
    }
}
