/*
 * Builds a car catalogue from CarsConfig at Start. Items are numbered from 1 in config order, and
 * each item's locked and purchased flags are read from the profile. A purchase checks the balance,
 * deducts the cost through the profile, adds the car, then refreshes every item's flags. The
 * shared profile is the single source of truth; the ShopItem flags are cached copies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// Display and state entry for one car. The locked and purchased flags are refreshed by
    /// UpdateShopItems.
    /// </summary>
    public class ShopItem
    {
        public int id;
        public string title;
        public Sprite icon;
        public int cost;

        public bool locked;
        public bool purchased;
        
        public CarType type;
    }

    public class Shop : MonoBehaviour
    {
        [SerializeField] private CarsConfig cars;

        private Dictionary<int, ShopItem> shopItems = new Dictionary<int, ShopItem>();
        
        private void Start()
        {
            shopItems.Clear();

            // Ids start at 1, so id 0 never matches an item.
            var itemCounter = 1;
            foreach (var car in cars.cars)
            {
                var item = new ShopItem
                {
                    id = itemCounter,
                    title = car.name,
                    cost = car.cost,
                    icon = car.sprite,
                    locked = Singleton<PlayerProfile>.Instance.IsCarLocked(car.carType.ToString()),
                    purchased = Singleton<PlayerProfile>.Instance.IsCarPurchased(car.carType.ToString()),
                    type = car.carType,
                };

                shopItems.Add(itemCounter, item);
                
                itemCounter++;
            }

            UpdateShopItems();
        }

        /// <summary>
        /// Re-reads the flags for all items. Call it after anything outside the shop changes the
        /// profile's cars.
        /// </summary>
        public void UpdateShopItems()
        {
            foreach (var item in shopItems.Values)
            {
                item.locked = Singleton<PlayerProfile>.Instance.IsCarLocked(item.type.ToString());
                item.purchased = Singleton<PlayerProfile>.Instance.IsCarPurchased(item.type.ToString());
            }
        }

        /// <summary>
        /// The list is new, but the ShopItem objects are shared, so a caller's edits change the
        /// catalogue.
        /// </summary>
        public List<ShopItem> GetShopItems()
        {
            return shopItems.Values.ToList();
        }

        /// <summary>
        /// False for an unknown id or when money is below cost. An equal amount is enough: cost 500
        /// with money 500 passes.
        /// </summary>
        public bool CheckForPurchase(int id)
        {
            if (shopItems.TryGetValue(id, out var item) && Singleton<PlayerProfile>.Instance.Money >= item.cost)
            {
                return true;
            }
                return false;
        }
        
        
        /// <summary>
        /// Only the id and the balance are checked here. The locked and purchased flags are not
        /// consulted.
        /// </summary>
        public void PurchaseItem(int id)
        {
            if (shopItems.TryGetValue(id, out var item))
            {
                if (CheckForPurchase(id))
                {
                    Singleton<PlayerProfile>.Instance.ChangeMoney(-item.cost);
                    Singleton<PlayerProfile>.Instance.AddCar(item.type.ToString());
                    
                    UpdateShopItems();
                }
            }
        }
    }
}
