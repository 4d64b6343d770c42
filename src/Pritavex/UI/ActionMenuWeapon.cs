/*
 * Builds and runs the weapon-choice step of the action menu. InitActionMenu fills _weaponListData
 * with vehicle weapons, vehicle trait chips and human weapons, pads each group with BLANK rows to
 * five, and passes the rows to _listController with Decide, Cancel and Focus as callbacks. A
 * chosen row is written into _info (data2 for skills, actionType plus data1 for attacks), and the
 * decide callback moves on to enemy or aim selection. Focus keeps the caution message and the last
 * focused trait chip up to date, and ActionMenuUpdate uses that chip to open its information
 * panel.
 */
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.UI.MainMenu;
using UnityEngine;

namespace Pritavex.UI
{
    public class ActionMenuWeapon : ActionMenuBase
    {
        /// <summary>
        /// One list row. Only the entity field that matches the row's factor type is set, and BLANK
        /// rows leave every entity field and itemID null.
        /// </summary>
        private class ListControllerParamWeapon : ListControllerParameterBase
        {
            public ItemHumanWeaponEntity humanWeaponEntity;

            public ItemVehicleWeaponEntity vehicleWeaponEntity;

            public ItemVehicleTraitChipEntity traitChipEntity;

            /// <summary>
            /// Assigned only for vehicle weapon rows. Focus shows the caution message when it is
            /// LARGE_BROKEN.
            /// </summary>
            public BrokenVehiclePartUtils.DamagedCondition damagedCondition;

            /// <summary>
            /// Compared with the last selected command so the cursor reopens on the same item. It
            /// is null on BLANK rows and on the SetDummyData row.
            /// </summary>
            public string itemID;
        }

        private const int ONE_PAGE_COUNT = 5;

        /// <summary>
        /// Rows are handed to _listController in this order, so the id that Decide, Cancel and
        /// Focus receive is an index into this list.
        /// </summary>
        private List<ListControllerParamWeapon> _weaponListData = new List<ListControllerParamWeapon>();

        /// <summary>
        /// The trait chip under the cursor, or null when the focused row is not a chip.
        /// ActionMenuUpdate reads it.
        /// </summary>
        private ItemVehicleTraitChipEntity _lastFocusChipEntity;

        protected override void InitActionMenu()
        {
            // Cleared on every open because the Set...Data builders only append.
            _weaponListData.Clear();
            _lastFocusChipEntity = null;
            // A skill lists one group: vehicle weapons when its condition is VEHICLE, otherwise
            // the human's own weapons.
            if (_info.actionType == ActionType.SKILL)
            {
                if (((SkillEntity)_info.data1).MasterData.Condition == MmSkill.Condition.VEHICLE)
                {
                    SetVehicleWaponData(_humanEntity);
                }
                else
                {
                    SetHumanWaponData(_humanEntity);
                }
            }
            else
            {
                // When riding, attacks list vehicle weapons, then trait chips. Human weapons are
                // listed in every case, and each group starts on its own page of five.
                if (IsVehicleRiding())
                {
                    SetVehicleWaponData(_humanEntity);
                    SetVehicleTraitChipData(_humanEntity);
                }
                SetHumanWaponData(_humanEntity);
            }
            // Reached only when no group added a row. The vehicle builder always pads to five, so
            // this can happen only on the paths that list human weapons alone.
            if (_weaponListData.Count == 0)
            {
                SetDummyData();
            }
            List<ListControllerParameterBase> list = new List<ListControllerParameterBase>();
            _cursorPositon = 0;
            // The cursor lands on the row whose itemID matches the last selected command. If
            // several rows match, the last one wins, and with no match it stays at 0. Example:
            // with rows [vehicle A, vehicle B, BLANK×3, human C] and last command B, the cursor is
            // 1.
            for (int i = 0; i < _weaponListData.Count; i++)
            {
                ListControllerParamWeapon listControllerParamWeapon = _weaponListData[i];
                if (listControllerParamWeapon.itemID != null && listControllerParamWeapon.itemID != "" && listControllerParamWeapon.itemID == GetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.WEAPON))
                {
                    _cursorPositon = i;
                }
                list.Add(listControllerParamWeapon);
            }
            _listController.SetPageFowerdIcon(true);
            _listController.SetCategorizeMode(isActive: true);
            _listController.Initialize(list, _cursorPositon, 5, Decide, Cancel, Focus);
        }

        protected override void Decide(int id)
        {
            // Category mode is switched off before any callback runs, on every path through
            // Decide.
            _listController.SetCategorizeMode(isActive: false);
            bool exit = true;
            // Skills keep their action type and store the chosen item in data2. The attack branch
            // below rewrites actionType and data1 from the row's factor type instead.
            if (_info.actionType == ActionType.SKILL)
            {
                if (_weaponListData[id].GetFactorType() == ListController.FactorType.VEHICLE_WEAPON)
                {
                    _info.data2 = _weaponListData[id].vehicleWeaponEntity;
                    SetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.WEAPON, _weaponListData[id].vehicleWeaponEntity.MasterData.ItemId);
                    // In battle, a vehicle weapon goes on to enemy selection with exit set to
                    // false. Outside battle it goes to aim selection.
                    if (_mode == ActionMenu.MenuMode.BATTLE)
                    {
                        _decideCallBack(ActionMenuRoot.MenuListType.ENEMY, id);
                        exit = false;
                    }
                    else
                    {
                        _decideCallBack(ActionMenuRoot.MenuListType.AIM, id);
                    }
                }
                else if (_weaponListData[id].GetFactorType() == ListController.FactorType.HUMAN_WEAPON)
                {
                    // Under a skill, human weapons and trait chips always go to enemy selection,
                    // whatever the menu mode.
                    _info.data2 = _weaponListData[id].humanWeaponEntity;
                    SetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.WEAPON, _weaponListData[id].humanWeaponEntity.MasterData.ItemId);
                    _decideCallBack(ActionMenuRoot.MenuListType.ENEMY, id);
                    exit = false;
                }
                else if (_weaponListData[id].GetFactorType() == ListController.FactorType.VEHICLE_CHIP)
                {
                    ItemVehicleTraitChipEntity traitChip = _weaponListData[id].traitChipEntity;
                    _info.data2 = traitChip;
                    SetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.WEAPON, _weaponListData[id].traitChipEntity.MasterData.ItemId);
                    _decideCallBack(ActionMenuRoot.MenuListType.ENEMY, id);
                    exit = false;
                }
            }
            else if (_info.actionType == ActionType.ATTACK || _info.actionType == ActionType.VEHICLE_ATTACK || _info.actionType == ActionType.VEHICLE_TRAIT)
            {
                if (_weaponListData[id].GetFactorType() == ListController.FactorType.VEHICLE_WEAPON)
                {
                    _info.actionType = ActionType.VEHICLE_ATTACK;
                    _info.data1 = _weaponListData[id].vehicleWeaponEntity;
                    SetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.WEAPON, _weaponListData[id].vehicleWeaponEntity.MasterData.ItemId);
                    // An empty magazine-fed weapon is refused, and Cancel restores
                    // _actionTypeBackUp, undoing the VEHICLE_ATTACK set above. A Magazine of 0
                    // skips this check, so a weapon with BulletCount 0 and Magazine 0 still
                    // proceeds.
                    if (_weaponListData[id].vehicleWeaponEntity.BulletCount <= 0 && _weaponListData[id].vehicleWeaponEntity.MasterData.Magazine > 0)
                    {
                        Cancel(id);
                    }
                    else if (_mode == ActionMenu.MenuMode.BATTLE)
                    {
                        _decideCallBack(ActionMenuRoot.MenuListType.ENEMY, id);
                        exit = false;
                    }
                    else
                    {
                        _decideCallBack(ActionMenuRoot.MenuListType.AIM, id);
                    }
                }
                else if (_weaponListData[id].GetFactorType() == ListController.FactorType.HUMAN_WEAPON)
                {
                    _info.actionType = ActionType.ATTACK;
                    _info.data1 = _weaponListData[id].humanWeaponEntity;
                    SetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.WEAPON, _weaponListData[id].humanWeaponEntity.MasterData.ItemId);
                    _decideCallBack(ActionMenuRoot.MenuListType.ENEMY, id);
                    exit = false;
                }
                else if (_weaponListData[id].GetFactorType() == ListController.FactorType.VEHICLE_CHIP)
                {
                    // Trait chips follow the same battle/aim routing as vehicle weapons but skip
                    // the ammo check.
                    ItemVehicleTraitChipEntity traitChip2 = _weaponListData[id].traitChipEntity;
                    _info.actionType = ActionType.VEHICLE_TRAIT;
                    _info.data1 = traitChip2;
                    SetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.WEAPON, _weaponListData[id].traitChipEntity.MasterData.ItemId);
                    if (_mode == ActionMenu.MenuMode.BATTLE)
                    {
                        _decideCallBack(ActionMenuRoot.MenuListType.ENEMY, id);
                        exit = false;
                    }
                    else
                    {
                        _decideCallBack(ActionMenuRoot.MenuListType.AIM, id);
                    }
                }
            }
            // BLANK rows and any other action type match no branch and arrive here with exit still
            // true.
            Exit(id, exit);
        }

        protected override void Cancel(int id)
        {
            // Hides the caution message that Focus may have shown.
            _listController.SetCategorizeMode(isActive: false);
            _cautionComponent.gameObject.SetActive(value: false);
            // Restores the action type that Decide may have rewritten on the attack path.
            _info.actionType = _actionTypeBackUp;
            _cancelCallBack(id);
            Exit(id);
        }

        protected override void Focus(int id)
        {
            // Only vehicle weapon rows assign damagedCondition. Other rows keep the enum's default
            // value.
            if (_weaponListData[id].damagedCondition == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
            {
                _cautionComponent.SetMessage("使用不能です");
                _cautionComponent.gameObject.SetActive(value: true);
            }
            else
            {
                _cautionComponent.gameObject.SetActive(value: false);
            }
            // The information panel is closed on every focus move, so it never shows details for a
            // row the cursor has left.
            _InformationComponent.ForceClose();
            if (_weaponListData[id].traitChipEntity != null)
            {
                _lastFocusChipEntity = _weaponListData[id].traitChipEntity;
            }
            else
            {
                _lastFocusChipEntity = null;
            }
        }

        /// <summary>
        /// Adds a row for each filled vehicle slot out of five, skipping INTERCEPT and NOT_WEAPON
        /// range types. It then pads to five with BLANK rows even when nothing qualified. Padding
        /// counts from _weaponListData.Count, so it depends on the list being empty on entry, which
        /// InitActionMenu ensures.
        /// </summary>
        private void SetVehicleWaponData(HumanEntity humanEntity)
        {
            for (int i = 0; i < 5; i++)
            {
                ItemVehicleWeaponEntity weapon = humanEntity.GetLastVehicle().GetWeapon(i);
                if (weapon != null)
                {
                    if (weapon.MasterData.RangeShapeType == RangeShapeType.INTERCEPT || weapon.MasterData.RangeShapeType == RangeShapeType.NOT_WEAPON)
                    {
                        continue;
                    }
                    ListControllerParamWeapon listControllerParamWeapon = new ListControllerParamWeapon();
                    bool damaged = false;
                    // The row is flagged damaged when a magazine-fed weapon is out of bullets or
                    // IsShotPossible returns false. Decide still runs its own ammo check.
                    if (weapon.BulletCount <= 0 && weapon.MasterData.Magazine > 0)
                    {
                        damaged = true;
                    }
                    if (!weapon.IsShotPossible())
                    {
                        damaged = true;
                    }
                    // Bullet count and magazine size are passed here, while chip and human rows
                    // pass -1 for both.
                    listControllerParamWeapon.Initialize(ListController.FactorType.VEHICLE_WEAPON, weapon.MasterData.PublicName, false, weapon.BulletCount, weapon.MasterData.Magazine, i, damaged);
                    // Text colour follows damage: SMALL is yellow, MEDIUM is orange and LARGE is
                    // red. Any other condition keeps the default colour.
                    if (weapon.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN)
                    {
                        listControllerParamWeapon.SetTextColor(UiUtils.ColorType.YELLOW);
                    }
                    else if (weapon.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
                    {
                        listControllerParamWeapon.SetTextColor(UiUtils.ColorType.ORANGE);
                    }
                    else if (weapon.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
                    {
                        listControllerParamWeapon.SetTextColor(UiUtils.ColorType.RED);
                    }
                    listControllerParamWeapon.damagedCondition = weapon.RequestDamagedCondition();
                    listControllerParamWeapon.itemID = weapon.MasterData.ItemId;
                    listControllerParamWeapon.vehicleWeaponEntity = weapon;
                    _weaponListData.Add(listControllerParamWeapon);
                }
            }
            for (int j = _weaponListData.Count; j < 5; j++)
            {
                AddDummyWeaponData();
            }
        }

        /// <summary>
        /// Lists only chips whose use timing is ACTIVE_ONLY_IN_BATTLE or ACTIVE_ALWAYS, taken from
        /// five chip slots. A chip is flagged damaged and coloured red when
        /// UiUtils.GetTraitChipUseWeapon finds no weapon for it on the vehicle. Padding uses its
        /// own count num, so 2 chips add 3 BLANK rows and 0 chips add nothing.
        /// </summary>
        private void SetVehicleTraitChipData(HumanEntity humanEntity)
        {
            int num = 0;
            for (int i = 0; i < 5; i++)
            {
                ItemVehicleTraitChipEntity traitChip = humanEntity.GetLastVehicle().GetTraitChip(i);
                if (traitChip != null && (traitChip.MasterData.UseTiming == UseTiming.ACTIVE_ONLY_IN_BATTLE || traitChip.MasterData.UseTiming == UseTiming.ACTIVE_ALWAYS))
                {
                    bool damaged = false;
                    if (UiUtils.GetTraitChipUseWeapon(traitChip, _humanEntity.GetLastVehicle()) != null)
                    {
                        damaged = false;
                    }
                    else
                    {
                        damaged = true;
                    }
                    ListControllerParamWeapon listControllerParamWeapon = new ListControllerParamWeapon();
                    listControllerParamWeapon.Initialize(ListController.FactorType.VEHICLE_CHIP, traitChip.MasterData.PublicName, false, -1, -1, i, damaged);
                    if (damaged)
                    {
                        listControllerParamWeapon.SetTextColor(UiUtils.ColorType.RED);
                    }
                    listControllerParamWeapon.itemID = traitChip.MasterData.ItemId;
                    listControllerParamWeapon.traitChipEntity = traitChip;
                    _weaponListData.Add(listControllerParamWeapon);
                    num++;
                }
            }
            if (num != 0)
            {
                for (int j = num; j < 5; j++)
                {
                    AddDummyWeaponData();
                }
            }
        }

        /// <summary>
        /// Reads the human's two weapon slots. When at least one is filled the group is padded to
        /// five, for example one weapon plus four BLANK rows.
        /// </summary>
        private void SetHumanWaponData(HumanEntity humanEntity)
        {
            int num = 0;
            for (int i = 0; i < 2; i++)
            {
                ItemHumanWeaponEntity weapon = humanEntity.GetWeapon(i);
                if (weapon != null)
                {
                    ListControllerParamWeapon listControllerParamWeapon = new ListControllerParamWeapon();
                    listControllerParamWeapon.Initialize(ListController.FactorType.HUMAN_WEAPON, weapon.MasterData.PublicName, false, -1, -1, i);
                    listControllerParamWeapon.humanWeaponEntity = weapon;
                    listControllerParamWeapon.itemID = weapon.MasterData.ItemId;
                    _weaponListData.Add(listControllerParamWeapon);
                    num++;
                }
            }
            if (num != 0)
            {
                for (int j = num; j < 5; j++)
                {
                    AddDummyWeaponData();
                }
            }
        }

        private void AddDummyWeaponData()
        {
            ListControllerParamWeapon listControllerParamWeapon = new ListControllerParamWeapon();
            listControllerParamWeapon.Initialize(ListController.FactorType.BLANK, "BLANK");
            _weaponListData.Add(listControllerParamWeapon);
        }

        /// <summary>
        /// Fallback when nothing was listed: a single HUMAN_WEAPON row built from the
        /// HUMAN_WEAPON_SUDE item, with no itemID and no padding. If Create returns null, the list
        /// stays empty.
        /// </summary>
        private void SetDummyData()
        {
            _weaponListData.Clear();
            ItemHumanWeaponEntity weaponEntity = ItemHumanWeaponEntity.Create("HUMAN_WEAPON_SUDE");
            if (weaponEntity != null)
            {
                ListControllerParamWeapon listControllerParamWeapon = new ListControllerParamWeapon();
                listControllerParamWeapon.Initialize(ListController.FactorType.HUMAN_WEAPON, weaponEntity.MasterData.PublicName, false, -1, -1, 0);
                listControllerParamWeapon.humanWeaponEntity = weaponEntity;
                _weaponListData.Add(listControllerParamWeapon);
            }
        }

        /// <summary>
        /// The information button opens details only while a trait chip row is focused, because
        /// Focus clears _lastFocusChipEntity on every other row.
        /// </summary>
        protected override void ActionMenuUpdate()
        {
            if (Input.GetButtonDown("ActionMenuInformation") && _lastFocusChipEntity != null)
            {
                _InformationComponent.Initialize(_lastFocusChipEntity);
                _InformationComponent.ChangeActive();
            }
        }
    }
}
