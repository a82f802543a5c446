/*
 * Story precondition that passes only when the profile holds a record for this contract id and
 * that record is marked finished.
 */
using UnityEngine;

namespace Construction
{
    public class ContractFinishedCondition : MonoBehaviour, IPrevCondition
    {
        [SerializeField] private int contractId;
        
        public bool CheckCondition()
        {
            var contractData = Singleton<PlayerProfile>.Instance.GetContractData(contractId);

            return contractData != null && contractData.finished;
        }
    }
}
