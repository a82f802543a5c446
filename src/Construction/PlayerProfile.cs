/*
 * Keeps the player's persistent progress in memory and mirrors it to a JSON file under the
 * persistent data path: money, contract records, owned and purchasable cars, the story step and a
 * failed-mission counter. Awake builds the file path. Start then loads the file, or creates and
 * writes defaults, and makes sure contract 0 is unlocked. Mutators change memory first and, unless
 * autoSave is false, rewrite the whole file through SerializeTo. Money changes are broadcast to
 * registered listeners as (old, new). The object is kept across scene loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// Per-contract progress. A record is created the first time a contract is unlocked or
    /// finished, or has a mission finished, so a missing record means the contract was never
    /// touched.
    /// </summary>
    [Serializable]
    public class ContractData
    {
        public int id;
        public bool locked;
        public bool finished;
        
        public int maxUnlockedMission;
    }

    /// <summary>
    /// Snapshot written to and read from the JSON file. Its field names are the JSON keys, so
    /// renaming one makes older files load that field as its default value.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public int money;
        public ContractData[] contracts;
        public string[] purchasedCars; // Машины, которые куплены
        public string[] avaliableCars; // Машины, которые доступны для покупки
        public int currentHistoryStepId;
        public bool storyFinished;
        public int failedMissingCount;
    }

    public class PlayerProfile : Singleton<PlayerProfile>
    {
        /// <summary>
        /// The file name is joined to Application.persistentDataPath in Awake.
        /// </summary>
        private const string DATA_FILE_NAME = "playerProfile.json";

        // Если игрок провалил миссию 3 раза, то показать кнопку сразу же выполнить
        private const int MAX_FAIL_MISSIONS = 3; 
        
        private string dataPath;
       
        /// <summary>
        /// The fields below are the live state. Only Save and Load move them to or from disk,
        /// through PlayerData.
        /// </summary>
        private int money;
        private List<ContractData> contracts = new List<ContractData>();
        private List<string> purchasedCars = new List<string>();
        private List<string> avaliableCars = new List<string>();
        private int currentHistoryStepId;
        private bool storyFinished;
        
        private int failedMissionCount;

        /// <summary>
        /// Multicast delegate built by AddChangeMoneyActoin and RemoveChangeMoneyActoin. It is null
        /// when no one is subscribed, hence the ?.Invoke calls.
        /// </summary>
        private Action<int, int> onChangeMoneyAction;

        public int Money => money;
        /// <summary>
        /// True from the third recorded failure on, until FinishMission or ClearFailCounter sets
        /// the counter back to zero.
        /// </summary>
        public bool IsAutoCompleteShow => failedMissionCount >= MAX_FAIL_MISSIONS;
        public int CurrentHistoryStepId => currentHistoryStepId;
        public bool IsStoryFinished => storyFinished;
        /// <summary>
        /// Returns the live list itself, so a caller's change alters the profile but is only
        /// written on the next Save.
        /// </summary>
        public List<string> PurchasedCars => purchasedCars;

        void Awake()
        {
            // Keeps a single profile object alive across scene changes.
            DontDestroyOnLoad(this.gameObject);
            
            // dataPath is set here, so Load and Save in Start can use it.
            dataPath = Path.Combine(Application.persistentDataPath, DATA_FILE_NAME);

            Debug.Log("Profile path: " + dataPath);
        }
        
        void Start()
        {
            Load();
            
            // Runs after Load, so both new and existing profiles end up with an unlocked contract
            // 0. It also writes the file again.
            UnlockContract(0);
        }
        
        /// <summary>
        /// Defaults for a new profile: 1,200,000 money, the same three cars both owned and
        /// available, no contract records, story at step 0 and not finished, no failures.
        /// </summary>
        void Init()
        {
            money = 1200000;
            contracts.Clear();
            purchasedCars.Clear();
            avaliableCars.Clear();
            this.currentHistoryStepId = 0;
            this.storyFinished = false;
            this.failedMissionCount = 0;
            
            purchasedCars.Add(CarType.Truck.ToString());
            purchasedCars.Add(CarType.Excavator.ToString());
            purchasedCars.Add(CarType.CraneTower.ToString());
            
            avaliableCars.Add(CarType.Truck.ToString());
            avaliableCars.Add(CarType.Excavator.ToString());
            avaliableCars.Add(CarType.CraneTower.ToString());
        }

        /// <summary>
        /// Template record, locked with id 0. Every caller overwrites id and locked before adding
        /// it.
        /// </summary>
        private ContractData CreateContract()
        {
            var contract = new ContractData
            {
                locked = true,
                finished = false,
                id = 0,
                maxUnlockedMission = 0
            };

            return contract;
        }

        /// <summary>
        /// Lists are copied to arrays, but the ContractData objects themselves are the same
        /// instances the profile holds.
        /// </summary>
        private PlayerData SerializeTo()
        {
            return new PlayerData
            {
                money = this.money,
                currentHistoryStepId = this.currentHistoryStepId,
                purchasedCars = this.purchasedCars.ToArray(),
                contracts = this.contracts.ToArray(),
                avaliableCars = this.avaliableCars.ToArray(),
                storyFinished = this.storyFinished,
                failedMissingCount = this.failedMissionCount
            };
        }

        /// <summary>
        /// Replaces each list with a new list built from the loaded arrays.
        /// </summary>
        void DeserializeFrom(PlayerData data)
        {
            this.money = data.money;
            this.currentHistoryStepId = data.currentHistoryStepId;
            this.purchasedCars = data.purchasedCars.ToList();
            this.avaliableCars = data.avaliableCars.ToList();
            this.contracts = data.contracts.ToList();
            this.storyFinished = data.storyFinished;
            this.failedMissionCount = data.failedMissingCount;
        }
        
        /// <summary>
        /// Overwrites the entire file with pretty-printed JSON on every call.
        /// </summary>
        void Save()
        {
            var saveData = SerializeTo();
            
            string json = UnityEngine.JsonUtility.ToJson(saveData, true);
            File.WriteAllText(dataPath, json);
        }

        void Load()
        {
            Debug.Log("Load player profile");
            
            // With no file, defaults are created and written at once, so the next launch reads
            // them from disk.
            if (File.Exists(dataPath))
            {
                string json = File.ReadAllText(dataPath);
                PlayerData loadData = JsonUtility.FromJson<PlayerData>(json);

                DeserializeFrom(loadData);
            }
            else
            {
                Init();
                Save();
            }
        }

        public void AddChangeMoneyActoin(Action<int,int> onChangeMoney)
        {
            onChangeMoneyAction += onChangeMoney;
        }
        
        public void RemoveChangeMoneyActoin(Action<int,int> onChangeMoney)
        {
            onChangeMoneyAction -= onChangeMoney;
        }
        
        
        /// <summary>
        /// Sets an absolute amount. Listeners get the old and new values before the save.
        /// </summary>
        public void SetMoney(int money, bool autoSave = true)
        {
            var currentMoney = this.money;
            this.money = money;
            
            onChangeMoneyAction?.Invoke(currentMoney, money);
            
            if (autoSave)
            {
                Save();
            }
        }

        /// <summary>
        /// Adds a delta. For example, 1,200,000 with -300,000 notifies (1200000, 900000). Nothing
        /// here stops the balance going below zero; Shop checks the balance before passing a
        /// negative cost.
        /// </summary>
        public void ChangeMoney(int money, bool autoSave = true)
        {
            var currentMoney = this.money;
            this.money += money;
            
            onChangeMoneyAction?.Invoke(currentMoney, this.money);
            
            if (autoSave)
            {
                Save();
            }
        }

        public void SetHistoryStep(int stepId, bool autoSave = true)
        {
            Debug.Log("Set history step " + stepId);
            this.currentHistoryStepId = stepId;
            
            if (autoSave)
            {
                Save();
            }
        }


        /// <summary>
        /// Creates an unlocked record if none exists. Otherwise it only clears locked and leaves
        /// finished and mission progress as they were.
        /// </summary>
        public void UnlockContract(int contractId, bool autoSave = true)
        {
            var contractIndex = contracts.FindIndex(data => data.id == contractId);
            if (contractIndex == -1)
            {
                var contract = CreateContract();
                contract.id = contractId;
                contract.locked = false;
                
                contracts.Add(contract);
            }
            else
            {
                contracts[contractIndex].locked = false;
            }
            
            if (autoSave)
            {
                Save();
            }
        }

        /// <summary>
        /// Marks the contract finished, creating the record if needed, then unlocks id + 1.
        /// </summary>
        public void FinishContract(int contractId, bool autoSave = true)
        {
            var contractIndex = contracts.FindIndex(data => data.id == contractId);
            if (contractIndex == -1)
            {
                var contract = CreateContract();
                contract.id = contractId;
                contract.locked = false;
                contract.finished = true;
                
                contracts.Add(contract);
            }
            else
            {
                contracts[contractIndex].finished = true;
            }

            // This nested call uses its default autoSave of true, so the file is written even when
            // this method is called with autoSave false.
            UnlockContract(contractId + 1);
            
            if (autoSave)
            {
                Save();
            }
        }
        
        /// <summary>
        /// maxUnlockedMission only ever rises. If it is 5, finishing mission 2 keeps 5; if it is 1,
        /// finishing mission 2 sets 3. Any success also resets the fail counter.
        /// </summary>
        public void FinishMission(int contractId, int missionNumber, bool autoSave = true)
        {
            var contractIndex = contracts.FindIndex(data => data.id == contractId);
            if (contractIndex == -1)
            {
                var contract = CreateContract();
                contract.id = contractId;
                contract.locked = false;
                contract.maxUnlockedMission = (missionNumber + 1);
                
                contracts.Add(contract);
            }
            else
            {
                var currentMission = contracts[contractIndex].maxUnlockedMission;
                contracts[contractIndex].maxUnlockedMission = Math.Max(currentMission, missionNumber + 1);
            }

            this.failedMissionCount = 0;

            if (autoSave)
            {
                Save();
            }
        }

        /// <summary>
        /// Counts failures since the last success or clear. Three of them turn on
        /// IsAutoCompleteShow.
        /// </summary>
        public void FailMission(bool autoSave = true)
        {
            this.failedMissionCount++;
            
            if (autoSave)
            {
                Save();
            }
        }
        
        public void ClearFailCounter(bool autoSave = true)
        {
            this.failedMissionCount = 0;
            
            if (autoSave)
            {
                Save();
            }
        }
        
        /// <summary>
        /// Adds the car only if it is not already in the list, so repeated purchases keep a single
        /// entry.
        /// </summary>
        public void AddCar(string carName, bool autoSave = true)
        {
            if (!purchasedCars.Contains(carName))
            {
                purchasedCars.Add(carName);
            }

            if (autoSave)
            {
                Save();
            }
        }
        
        /// <summary>
        /// In debug mode every car counts as owned, whatever the list holds.
        /// </summary>
        public bool IsCarPurchased(string carName)
        {
            if (Singleton<GameManager>.Instance.IsDebug)
            {
                return true;
            }
            
            return purchasedCars.Contains(carName);
        }

        /// <summary>
        /// A car is locked when its name is missing from the available list. In debug mode nothing
        /// is locked.
        /// </summary>
        public bool IsCarLocked(string carName)
        {
            if (Singleton<GameManager>.Instance.IsDebug)
            {
                return false;
            }
            
            return !avaliableCars.Contains(carName);
        }

        public void UnlockCar(string carName, bool autoSave = true)
        {
            // There is no duplicate check here, so unlocking twice stores the name twice. Contains
            // still answers the same.
            avaliableCars.Add(carName);
            
            if (autoSave)
            {
                Save();
            }
        }

        /// <summary>
        /// Always saves, with no autoSave option. Once this is set, StoryController ignores further
        /// events.
        /// </summary>
        public void FinishStory()
        {
            Debug.Log("Story finished");
            this.storyFinished = true;
            Save();
        }

        /// <summary>
        /// Returns the live record, so changes made through it persist on the next Save. Returns
        /// null when the contract was never touched.
        /// </summary>
        public ContractData GetContractData(int contractId)
        {
            var contractIndex = contracts.FindIndex(data => data.id == contractId);
            if (contractIndex < 0)
            {
                return null;
            }

            return contracts[contractIndex];
        }
    }
}
