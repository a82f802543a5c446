/*
 * Story action that adds the set amount, which may be negative, to the player's money and saves.
 */
using UnityEngine;

namespace Construction
{
    public class ChangeMoneyAction : MonoBehaviour, IStoryAction
    {
        [SerializeField] private int money;
        
        public void Action()
        {
            Singleton<PlayerProfile>.Instance.ChangeMoney(money);
        }
    }
}
