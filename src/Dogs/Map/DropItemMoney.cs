/*
 * A money drop collected on any trigger contact: with an item present it calls GetItem directly,
 * skipping OnPickUp's inventory checks.
 */
using Garvaren.Core;
using Dogs.Master;
using Dogs.Item;
using Garvaren.UI;
using UnityEngine;
namespace Dogs.Map
{
    public class DropItemMoney : DropItem
    {
        private void OnTriggerEnter(Collider colider)
        {
            InventoryManager inventory = Singleton<InventoryManager>.Instance;

            if (GetItemEntity() != null)
                GetItem();

        }



    }
}
