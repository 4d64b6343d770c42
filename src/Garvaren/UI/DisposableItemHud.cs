/*
 * HUD for the active character's two disposable item slots, up and down. MenuInitualize resets
 * both plates, and MenuStart caches the active character and fills both slots. UpdateSlot can be
 * called at any time to refresh one slot from the character's equipped item id and the inventory
 * stack count. The sequence hooks call MenuSequenceNext to advance, except MenuStartWait and
 * MenuUpdate, which do nothing.
 */
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using UnityEngine;
using UnityEngine.Serialization;
using Garvaren.Core;

namespace Garvaren.UI
{
    public class DisposableItemHud : MenuSequenceBase
    {
        [SerializeField]
        [Header("上装備")]
        private DisposableItemPlate _upPlate;

        [SerializeField]
        [Header("下装備")]
        private DisposableItemPlate _downPlate;

        /// <summary>
        /// Set in HudStart, and fetched again in UpdateSlot if a refresh comes in before HudStart
        /// has run.
        /// </summary>
        private CharacterEntity _activePc;

        private void Initialize()
        {
            _upPlate.Initialize();
            _downPlate.Initialize();
        }
        
        private void HudStart()
        {
            _activePc = GameManager.GetActivePc();
            UpdateAllSlots();
        }
        
        public void UpdateAllSlots()
        {
            UpdateSlot(CharacterEntity.DisposableItemSlot.UP);
            UpdateSlot(CharacterEntity.DisposableItemSlot.DOWN);
        }

        public void UpdateSlot(CharacterEntity.DisposableItemSlot slot)
        {
            if (_activePc == null)
            {
                _activePc = GameManager.GetActivePc();
            }
            // An empty id leaves the count at 0 and isActive false, so the plate shows its
            // no-equip text.
            var itemId = _activePc.GetEquipDisposableItemId(slot);
            var itemCount = 0;
            var isActive = false;
            if (!string.IsNullOrEmpty(itemId))
            {
                itemCount = InventoryManager.Instance.GetStackInventoryCount(itemId);
                // isActive true turns on the plate's disable overlay. For a stack of 3 where
                // CheckHealItem is false, the overlay shows the HP-full reason. For a count of 0,
                // the overlay shows with no reason text.
                if (!InventoryManager.Instance.CheckHealItem(itemId) || itemCount == 0)
                {
                    isActive = true;
                }
            }
            
            switch (slot)
            {
                case CharacterEntity.DisposableItemSlot.UP:
                    _upPlate.SetItem(itemId, itemCount, isActive);
                    break;
                case CharacterEntity.DisposableItemSlot.DOWN:
                    _downPlate.SetItem(itemId, itemCount, isActive);
                    break;
                // Slots other than UP and DOWN have no plate and are not drawn.
                default:
                    break;
            }
        }

        #region MenuSequence
        public override void MenuInitualize()
        {
            Initialize();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
            // none
        }
        
        public override void MenuStart()
        {
            HudStart();
            MenuManager.Instance.MenuSequenceNext(this);
        }
        
        public override void MenuIn()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
        
        public override void MenuUpdate()
        { }

        public override void MenuEnd()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuFinish()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
        
        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
        #endregion
    }
}
