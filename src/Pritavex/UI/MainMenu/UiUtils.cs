/*
 * Static helpers for the main-menu screens. They read game state through the GameManager and
 * MasterManager singletons and turn it into UI values: colours, volume steps, item and range
 * labels, sort captions, button glyphs and filtered inventory lists. The inventory getters pass
 * flag combinations to two core filters, GetInventoryHumanWeapon and GetInventoryHumanProtector,
 * and can drop entries that share a master Id. GetTraitChipUseWeapon walks a vehicle's weapon
 * slots to choose the weapon a trait chip fires with. No method keeps state between calls, since
 * every lookup table is a local built again on each call, but the singletons must exist before any
 * method that reads them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.UI.MainMenu;
using ItemHumanOtherMasterData = Pritavex.Master.MmItemHumanOther.Param;
using ItemVehicleEngineMasterData = Pritavex.Master.MmItemVehicleEngine.Param;
using ItemVehicleWeaponMasterData = Pritavex.Master.MmItemVehicleWeapon.Param;
using ItemHumanWeaponMasterData = Pritavex.Master.MmItemHumanWeapon.Param;
using ItemHumanProtectorMasterData = Pritavex.Master.MmItemHumanProtector.Param;
using ItemVehicleChipMasterData = Pritavex.Master.MmItemVehicleTraitChip.Param;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Holds no fields, so there is no cache to keep in step. Each lookup table lives inside its
    /// method, and editing one entry changes only that method's result.
    /// </summary>
    public static class UiUtils
    {
        //--------------------------------
        // All
        //--------------------------------
        public enum ColorType
        {
            /// <summary>
            /// These six values are the keys of the tables in GetTextColorTag, GetTextColor and
            /// GetImageColor. A new member needs an entry in all three, or those lookups throw
            /// KeyNotFoundException.
            /// </summary>
            NORMAL = 0,
            GRAY = 1,
            RED = 2,
            ORANGE = 3,
            YELLOW = 4,
            BLUE = 5,
        }

        public static int GetItemCount(string id)
        {
            // Stays 0 unless HasItem confirms the id, so an id the player does not hold yields 0
            // without GetItemCount ever being called for it.
            int count = 0;
            if (Singleton<GameManager>.Instance.HasItem(id))
            {
                // The count is narrowed to int with an explicit cast before it is returned.
                count = (int)Singleton<GameManager>.Instance.GetItemCount(id);
            }
            return count;
        }

        public static VehicleBehavior GetVehicleEntityToVehicleBehavior(VehicleEntity vehicleEntity)
        {
            // A null result means no scene object is registered for this entity. The method then
            // logs a warning and returns null instead of throwing.
            VehicleBrain vehicleBrain = Singleton<GameManager>.Instance.FindVehicleGameObject(vehicleEntity);
            if (vehicleBrain != null)
            {
                // This can still be null if the found object has no VehicleBehavior component, so
                // callers must null-check on both paths.
                return vehicleBrain.GetComponent<VehicleBehavior>();
            }
            else
            {
                Debug.LogWarning("GetVehicleEntityToVehicleBehavior VehicleEntity Null.");
                return null;
            }
        }

        public static string GetTextColorTag(ColorType type)
        {
            // The table is rebuilt on every call. An undefined ColorType, such as one cast from 6,
            // throws KeyNotFoundException instead of returning a default.
            Dictionary<ColorType, string> table = new Dictionary<ColorType, string>();
            // Each value is only an opening rich-text colour tag, so the caller must append the
            // text and any closing </color> itself.
            table.Add(ColorType.NORMAL, "<color=#ffffff>");
            table.Add(ColorType.GRAY, "<color=#aaaaaa>");
            table.Add(ColorType.RED, "<color=#ff8d8d>");
            table.Add(ColorType.ORANGE, "<color=#ffa500>");
            table.Add(ColorType.YELLOW, "<color=#8fb000>");
            table.Add(ColorType.BLUE, "<color=#7cf2ff>");
            return table[type];
        }

        public static Color GetTextColor(ColorType type)
        {
            Dictionary<ColorType, Color> table = new Dictionary<ColorType, Color>();
            // Channels are written on the 0–255 scale and divided by 255 because Color takes 0..1
            // floats; for example 170f / 255f gives about 0.667. The three-argument constructor
            // sets alpha to 1.
            table.Add(ColorType.NORMAL, new Color(255f / 255f, 255f / 255f, 255f / 255f));
            table.Add(ColorType.GRAY, new Color(170f / 255f, 170f / 255f, 170f / 255f));
            table.Add(ColorType.RED, new Color(255f / 255f, 141f / 255f, 141f / 255f));
            table.Add(ColorType.ORANGE, new Color(255f / 255f, 160f / 255f, 0f));
            table.Add(ColorType.YELLOW, new Color(139f / 255f, 176f / 255f, 0f));
            table.Add(ColorType.BLUE, new Color(124f / 255f, 242f / 255f, 255f / 255f));
            return table[type];
        }

        public static Color GetImageColor(ColorType type)
        {
            Dictionary<ColorType, Color> table = new Dictionary<ColorType, Color>();
            // 1.0f here equals the 255f / 255f used for NORMAL in GetTextColor, so both tables
            // give opaque white for NORMAL.
            table.Add(ColorType.NORMAL, new Color(1.0f, 1.0f, 1.0f));
            table.Add(ColorType.GRAY, new Color(170f / 255f, 170f / 255f, 170f / 255f));
            table.Add(ColorType.RED, new Color(255f / 255f, 141f / 255f, 141f / 255f));
            table.Add(ColorType.ORANGE, new Color(255f / 255f, 160f / 255f, 0f));
            table.Add(ColorType.YELLOW, new Color(139f / 255f, 176f / 255f, 0f));
            table.Add(ColorType.BLUE, new Color(124f / 255f, 242f / 255f, 255f / 255f));
            return table[type];
        }

        //--------------------------------
        // Volume
        //--------------------------------
        public enum VolumeLevel
        {
            /// <summary>
            /// LEVEL_MIN and LEVEL_MAX share their values with LEVEL_0 and LEVEL_5 and serve as
            /// clamp bounds in GetVolumeLevelAdd. The tables key only on LEVEL_0..LEVEL_5, so these
            /// aliases never add a duplicate key.
            /// </summary>
            LEVEL_MIN = LEVEL_0,
            LEVEL_0 = 0,
            LEVEL_1 = 1,
            LEVEL_2 = 2,
            LEVEL_3 = 3,
            LEVEL_4 = 4,
            LEVEL_5 = 5,
            LEVEL_MAX = LEVEL_5,
        }

        public static int GetVolumeValue(VolumeLevel level)
        {
            // Maps each step to its configured constant. This is the inverse of GetVolumeLevel, so
            // both methods must read the same six constant names.
            Dictionary<VolumeLevel, int> table = new Dictionary<VolumeLevel, int>();
            table.Add(VolumeLevel.LEVEL_0, Const.GetInt("AUDIO_VOLUME_LEVEL_0"));
            table.Add(VolumeLevel.LEVEL_1, Const.GetInt("AUDIO_VOLUME_LEVEL_1"));
            table.Add(VolumeLevel.LEVEL_2, Const.GetInt("AUDIO_VOLUME_LEVEL_2"));
            table.Add(VolumeLevel.LEVEL_3, Const.GetInt("AUDIO_VOLUME_LEVEL_3"));
            table.Add(VolumeLevel.LEVEL_4, Const.GetInt("AUDIO_VOLUME_LEVEL_4"));
            table.Add(VolumeLevel.LEVEL_5, Const.GetInt("AUDIO_VOLUME_LEVEL_5"));
            // A value outside LEVEL_0..LEVEL_5, for example one cast from 6, has no entry and
            // throws KeyNotFoundException.
            return table[level];
        }

        public static VolumeLevel GetVolumeLevel(float value)
        {
            // A reverse table keyed by each constant cast to int. If two level constants ever held
            // the same value, the collection initializer's Add would throw ArgumentException on
            // every call.
            Dictionary<int, VolumeLevel> table = new Dictionary<int, VolumeLevel>
            {
                { (int)Const.Get("AUDIO_VOLUME_LEVEL_0"), VolumeLevel.LEVEL_0 },
                { (int)Const.Get("AUDIO_VOLUME_LEVEL_1"), VolumeLevel.LEVEL_1 },
                { (int)Const.Get("AUDIO_VOLUME_LEVEL_2"), VolumeLevel.LEVEL_2 },
                { (int)Const.Get("AUDIO_VOLUME_LEVEL_3"), VolumeLevel.LEVEL_3 },
                { (int)Const.Get("AUDIO_VOLUME_LEVEL_4"), VolumeLevel.LEVEL_4 },
                { (int)Const.Get("AUDIO_VOLUME_LEVEL_5"), VolumeLevel.LEVEL_5 }
            };

            // The clamp keeps the input within 0..100 before truncation, so out-of-range slider
            // values cannot produce negative or oversized keys.
            value = Mathf.Clamp(value, 0.0f, 100.0f);

            // The cast truncates toward zero, so 57.9 becomes 57. Only an exact match with a
            // configured constant selects a level; nearby values do not round to the nearest step.
            int valueInt = (int)value;

            if(table.ContainsKey(valueInt) == false)
            {
                // Any value that matches no constant resolves to LEVEL_1, by looking up the
                // LEVEL_1 constant's own key. For example 57.9 → 57; if no constant equals 57, the
                // result is LEVEL_1.
                return table[(int)Const.Get("AUDIO_VOLUME_LEVEL_1")];
            }

            return table[valueInt];
        }

        public static VolumeLevel GetVolumeLevelAdd(VolumeLevel level, int addLevel)
        {
            // The initial value is always overwritten by one of the three branches below.
            VolumeLevel result = VolumeLevel.LEVEL_0;

            // Worked examples: LEVEL_4 plus 3 gives 7, which is above 5, so the result is
            // LEVEL_MAX. LEVEL_1 minus 2 gives -1, which is below 0, so the result is LEVEL_MIN.
            if ((int)level + addLevel > (int)VolumeLevel.LEVEL_MAX)
            {
                result = VolumeLevel.LEVEL_MAX;
            }
            else if ((int)level + addLevel < (int)VolumeLevel.LEVEL_MIN)
            {
                result = VolumeLevel.LEVEL_MIN;
            }
            else
            {
                // Only sums within 0..5 reach this cast, so the result is always a defined step.
                result = (VolumeLevel)((int)level + addLevel);
            }

            return result;
        }

        //--------------------------------
        // CommonDialog
        //--------------------------------
        public static CommonDialog InstantiateCommonDialog(GameObject root)
        {
            // The path is relative to a Resources folder, and the prefab is loaded again on every
            // call.
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Common/DialogYesNo");
            if (prefab == null)
            {
                Debug.LogWarning("UiUtils InstantiateCommonDialog Resources Not Found.");
                return null;
            }

            GameObject parent = prefab;
            // Instantiate places the copy under root.transform, so root must not be null. Every
            // call creates a new dialog object that the caller owns and must destroy.
            var gameObject = GameObject.Instantiate(parent, root.transform);
            // Returns null if the prefab has no CommonDialog component, even though the object has
            // already been instantiated.
            return gameObject.GetComponent<CommonDialog>();
        }

        public static CommonDialogForIB InstantiateCommonDialogForIB(GameObject root)
        {
            // Same pattern as InstantiateCommonDialog, but with a separate prefab and the
            // CommonDialogForIB component.
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Common/DialogYesNo_IB");
            if (prefab == null)
            {
                Debug.LogWarning("UiUtils InstantiateCommonDialogForIB Resources Not Found.");
                return null;
            }

            GameObject parent = prefab;
            var gameObject = GameObject.Instantiate(parent, root.transform);
            return gameObject.GetComponent<CommonDialogForIB>();
        }

        //--------------------------------
        // ItemName
        //--------------------------------
        public static string GetItemName(string itemID)
        {
            // The default makes a missing id visible in the UI; for example id "X" yields "NOT
            // FOUND:X".
            string result = "NOT FOUND:" + itemID;
            // Only three master tables are consulted, in this order, and the first one that
            // contains the id supplies PublicName. An id present in more than one table therefore
            // takes the earlier table's name.
            if (Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.ContainsKey(itemID))
            {
                result = Singleton<MasterManager>.Instance.ItemHumanOthers.Find(itemID).PublicName;
            }
            else if (Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(itemID))
            {
                result = Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(itemID).PublicName;
            }
            else if (Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(itemID))
            {
                result = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(itemID).PublicName;
            }
            return result;
        }

        //--------------------------------
        // Inventory Items
        //--------------------------------

        // 車に積まれていない車両用武器の取得
        public static IEnumerable<ItemEntityBase> GetInventoryVehicleWeaponNoOwner(MmItemVehicleWeapon.VehicleWeaponType type, bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // The inventory is fetched by entity type and then narrowed by master weapon type.
            // GetOwner() == null keeps only weapons not mounted on a vehicle. The Where filter
            // runs each time the result is enumerated, not when this method returns.
            result = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleWeaponEntity>().Cast<ItemVehicleWeaponEntity>()
                .Where(entity => entity.MasterData.Type == type && entity.GetOwner() == null);

            // When requested, entities sharing a master Id collapse to the first one found; see
            // RemoveDuplication.
            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 車両用武器の取得
        public static IEnumerable<ItemEntityBase> GetInventoryVehicleWeapon(MmItemVehicleWeapon.VehicleWeaponType type, bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // Same as the no-owner variant but without the owner test, so mounted and unmounted
            // weapons of the type are both returned.
            result = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleWeaponEntity>().Cast<ItemVehicleWeaponEntity>()
                .Where(entity => entity.MasterData.Type == type);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 人アイテム(その他)の取得
        public static IEnumerable<ItemEntityBase> GetInventoryHumanOther(MmItemHumanOther.OtherItemType type, bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // Filters the "other" items by the given master OtherItemType only, ignoring
            // ownership.
            result = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanOtherEntity>().Cast<ItemHumanOtherEntity>()
                .Where(entity => entity.MasterData.Type == type);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 素材の取得
        public static IEnumerable<ItemEntityBase> GetInventoryMaterialsExceptScrap(bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // Keeps MATERIAL-type items but drops any instance of ItemScrapEntity, so scrap is
            // excluded even though its master type is MATERIAL.
            result = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanOtherEntity>().Cast<ItemHumanOtherEntity>()
                .Where(entity => entity.MasterData.Type == MmItemHumanOther.OtherItemType.MATERIAL && (entity is ItemScrapEntity) == false);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 人/犬 武器の取得
        public static IEnumerable<ItemEntityBase> GetInventoryAllHumanWeapon(bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // Both checks are off, so both flags must be true to pass, which is why only
            // true/true is used here. The result is every human weapon.
            result = GetInventoryHumanWeapon(true, true, false, false);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 人武器の取得
        public static IEnumerable<ItemEntityBase> GetInventoryOnlyHumanWeapon(bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // dogFlag false with the dog check on keeps weapons whose ForDogsOnly is false.
            // checkOwner false with ownerFlag true lets every ownership state through.
            result = GetInventoryHumanWeapon(false, true, true, false);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 犬武器の取得
        public static IEnumerable<ItemEntityBase> GetInventoryOnlyDogWeapon(bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // Same as the human-only call except dogFlag is true, so only ForDogsOnly weapons
            // pass, equipped or not.
            result = GetInventoryHumanWeapon(true, true, true, false);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 人防具の取得
        public static IEnumerable<ItemEntityBase> GetInventoryOnlyHumanProtector(bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // checkType is false, so the ARM argument is ignored and every protector type passes.
            // The dog check is on with dogFlag false, keeping non-dog protectors. The owner check
            // is off with ownerFlag true, so ownership is ignored.
            result = GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.ARM, false, true, false, true, false);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 犬防具の取得
        public static IEnumerable<ItemEntityBase> GetInventoryOnlyDogProtector(bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // The same flags as the human-protector call, except dogFlag is true, so only
            // ForDogsOnly protectors of any type and owner are returned.
            result = GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.ARM, true, true, false, true, false);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 人防具の取得
        public static IEnumerable<ItemEntityBase> GetInventoryOnlyHumanProtectorNoOwner(bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // checkDog and checkOwner take their default true here. With ownerFlag false, the
            // result is non-dog protectors that nobody has equipped, and checkType false still
            // ignores ARM.
            result = GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.ARM, false, false, false);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 犬防具の取得
        public static IEnumerable<ItemEntityBase> GetInventoryOnlyDogProtectorNoOwner(bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // As the human no-owner call, but dogFlag true selects only ForDogsOnly protectors
            // that nobody has equipped.
            result = GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.ARM, true, false, false);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 人/犬 武器の取得
        public static IEnumerable<ItemEntityBase> GetInventoryHumanAndDogWeapon()
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();
            // No filter and no deduplication: every human weapon entity is returned, dog-only ones
            // included.
            result = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanWeaponEntity>().Cast<ItemHumanWeaponEntity>();
            return result;
        }

        // 人/犬 防具の取得
        public static IEnumerable<ItemEntityBase> GetInventoryHumanAndDogProtector()
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();
            // Every protector entity, of any type, dog flag or owner.
            result = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanProtectorEntity>().Cast<ItemHumanProtectorEntity>();
            return result;
        }

        // 人アイテム(その他)の取得
        public static IEnumerable<ItemEntityBase> GetInventoryHumanOtherAll(bool removeDeuplicate = false)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // Exactly four OtherItemType values pass, so MATERIAL items and any other type are
            // left out of this list.
            result = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanOtherEntity>().Cast<ItemHumanOtherEntity>()
                .Where(entity => entity.MasterData.Type == MmItemHumanOther.OtherItemType.RECOVER ||
                        entity.MasterData.Type == MmItemHumanOther.OtherItemType.BATTLE ||
                        entity.MasterData.Type == MmItemHumanOther.OtherItemType.OTHER ||
                        entity.MasterData.Type == MmItemHumanOther.OtherItemType.SALE_ONLY);

            if (removeDeuplicate)
            {
                result = RemoveDuplication(result);
            }

            return result;
        }

        // 人防具の取得
        public static IEnumerable<ItemEntityBase> GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType type, bool dogFlag, bool ownerFlag = false, bool checkType = true, bool checkDog = true, bool checkOwner = true)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // Each helper returns true when its check flag is off, so a disabled check passes only
            // if the matching flag is true. For example dogFlag false with checkDog false compares
            // true with false and yields an empty result. Keep this pairing in mind when choosing
            // arguments.
            result = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanProtectorEntity>().Cast<ItemHumanProtectorEntity>()
                .Where(entity => IsDogOnlyProtector(entity, checkDog) == dogFlag && IsOwnerShip(entity, checkOwner) == ownerFlag && IsMatchProtectorType(entity, type, checkType));

            return result;
        }

        // 武器の取得
        public static IEnumerable<ItemEntityBase> GetInventoryHumanWeapon(bool dogFlag, bool ownerFlag, bool checkDog = true, bool checkOwner = true)
        {
            IEnumerable<ItemEntityBase> result = new List<ItemEntityBase>();

            // The same flag pairing as the protector filter applies: with checkDog or checkOwner
            // false, the matching dogFlag or ownerFlag must be true for anything to pass.
            result = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanWeaponEntity>().Cast<ItemHumanWeaponEntity>()
                .Where(entity => IsDogOnlyWeapon(entity, checkDog) == dogFlag && IsOwnerShip(entity, checkOwner) == ownerFlag);

            return result;
        }

        // 重複を省く
        private static IEnumerable<ItemEntityBase> RemoveDuplication(IEnumerable<ItemEntityBase> list)
        {
            // GroupBy keeps groups in the order their keys first appear, and First takes the
            // earliest member. For example [A#1, B, A#2] becomes [A#1, B]. Which instance survives
            // matters when copies differ in owner or ammo.
            var result = list.GroupBy(item => item.MasterData.Id).Select(group => group.First());

            return result;
        }

        // ソートする
        public static List<ItemEntityBase> SortBySortName(IEnumerable<ItemEntityBase> list)
        {
            // OrderBy is a stable sort, so equal SortName values keep their input order. ToList
            // forces any deferred inventory filter to run now.
            return list.OrderBy(item => item.MasterData.SortName).ToList<ItemEntityBase>();
        }

        //--------------------------------
        // 武器・チップの装備数判定を行う
        //--------------------------------
        public static bool Is3Socket(string id)
        {
            // An exact, case-sensitive match against these two chip ids; any other id, including
            // null, returns false.
            if ((id == "VCID_W_ENGINE") || (id == "VCID_ENGINE_ASSIST"))
            {
                return true;
            }

            return false;
        }

        // ダブルエンジンかどうか？
        public static bool IsDoubleEngine(ItemVehicleTraitChipEntity chip)
        {
            // NULL
            if (chip == null)
            {
                // A null chip is treated as "not a double engine" instead of throwing, so callers
                // can pass an empty chip slot directly.
                return false;
            }

            // ダブルエンジンの装備IDか
            if (chip.MasterData.ProcessType == ProcessType.W_ENGINE)
            {
                return true;
            }

            return false;
        }

        //--------------------------------
        // Private
        //--------------------------------
        // チェック防具との種類が一致しているかどうか？
        private static bool IsMatchProtectorType(ItemHumanProtectorEntity entity, MmItemHumanProtector.ProtectorType type, bool checkFlag)
        {
            // A disabled check counts as a match, which is what lets callers ignore protector
            // type.
            if (checkFlag == false)
            {
                return true;
            }

            // True only when the master type equals the requested type; for example an ARM
            // protector asked about ARM returns true.
            if (entity.MasterData.Type == type)
            {
                return true;
            }

            return false;
        }

        // 犬専用防具かどうか？
        private static bool IsDogOnlyProtector(ItemHumanProtectorEntity entity, bool checkFlag)
        {
            // A disabled check counts as dog-only, which ties it to the dogFlag pairing in
            // GetInventoryHumanProtector.
            if (checkFlag == false)
            {
                return true;
            }

            // With the check on, the result is the master ForDogsOnly flag.
            if (entity.MasterData.ForDogsOnly == true)
            {
                return true;
            }

            return false;
        }

        // 犬専用武器かどうか？
        private static bool IsDogOnlyWeapon(ItemHumanWeaponEntity entity, bool checkFlag)
        {
            if (checkFlag == false)
            {
                // A disabled check counts as dog-only, which ties it to the dogFlag pairing in
                // GetInventoryHumanWeapon.
                return true;
            }

            if (entity.MasterData.ForDogsOnly == true)
            {
                return true;
            }

            return false;
        }

        // 装備中かどうか？
        private static bool IsOwnerShip(Character.HumanEntity.IHumanOwnership entity, bool checkFlag)
        {
            // Taking the IHumanOwnership interface lets this one helper serve both weapon and
            // protector entities.
            if (checkFlag == false)
            {
                return true;
            }

            if (entity.GetOwner() == null)
            {
                // With the check on, a null owner means not equipped; any non-null owner returns
                // true.
                return false;
            }

            return true;
        }

        // 共有ダイアログ操作
        public static void OpenCommonDialog()
        {
        }

        // アイテムのIDからタグを取り除く
        public static string DeleteItemIdRarityTag(string itemID)
        {
            // The lazy pattern removes each <...> span separately; for example "<b>GUN</b>"
            // becomes "GUN". A "<" with no later ">" is left in place.
            return Regex.Replace(itemID, "<[^>]*?>", "");
        }

        // キャラクター画像の取得
        public static string GetCharactorSpriteName(string name, bool forceFlag = false)
        {
            // The name is returned unchanged unless the suffix below applies.
            string result = name;

            // 犬かどうか
            if (result.Contains("dog") == false && result.Contains("Dog") == false)
            {
                // 見た目制限の判定
                if (Singleton<GameManager>.Instance.VisualFlag == true || forceFlag == true)
                {
                    // The suffix is added when VisualFlag is set or forceFlag is true, and only
                    // for names without "dog" or "Dog". That test is case-sensitive, so "hero"
                    // becomes "hero_altvisual" under the flag.
                    result += "_altvisual";
                }
            }

            return result;
        }

        // システムアイテムの判別を行う
        public static bool IsSystemItem(string itemID)
        {
            bool flag = false;
            // The list is rebuilt on each call. Membership is an exact, case-sensitive string
            // match, so a new system item only needs its id added here.
            List<string> SystemItemIDList = new List<string>();
            SystemItemIDList.Clear();

            // リストにアイテムを追加
            SystemItemIDList.Add("HUMAN_WEAPON_SUDE");
            SystemItemIDList.Add("HAND_OF_REVENGE");
            SystemItemIDList.Add("HAND_OF_REVENGE_FIRE");
            SystemItemIDList.Add("HAND_OF_REVENGE_ICE");
            SystemItemIDList.Add("HAND_OF_REVENGE_THUNDER");
            SystemItemIDList.Add("HAND_OF_REVENGE_SONIC");
            SystemItemIDList.Add("HAND_OF_REVENGE_LASER");
            SystemItemIDList.Add("HUMAN_WEAPON_PUNCH");
            SystemItemIDList.Add("HUMAN_WEAPON_KICK");
            SystemItemIDList.Add("BANNED_SYRINGE");

            // List.Contains is a linear scan; a null itemID simply matches nothing and returns
            // false.
            if (SystemItemIDList.Contains(itemID))
            {
                flag = true;
            }
            return flag;
        }

        // 指定されたアイテムを削除できるかどうか？
        public static bool IsOmitItem(string targetItemID)
        {
            bool flag = false;
            // Ids listed here make IsOmitItem return true. The grouping comments are for
            // readability only; every entry is treated the same way.
            List<string> omitItemIDList = new List<string>();
            omitItemIDList.Clear();

            // 武器
            omitItemIDList.Add("HWID_RPG-7");
            omitItemIDList.Add("VWID_C_00MM_CANNON_DEBUG");
            omitItemIDList.Add("VWID_C_ONE-SHOT_CANNON");
            omitItemIDList.Add("VWID_C_LARVA_BURST");
            omitItemIDList.Add("VWID_S_MARS_BOMBER");
            omitItemIDList.Add("VWID_S_WORST_KID");
            omitItemIDList.Add("VWID_S_BIG_KARATE");
            omitItemIDList.Add("VWID_S_SELF_DEFENSE_LEGEND");
            omitItemIDList.Add("VWID_S_FASTBALL_TAILBURN");
            omitItemIDList.Add("VWID_S_ANTI-GRAV_STEEL_BALL");
            omitItemIDList.Add("VWID_S_STEEL_BALL_GOLIATH");
            omitItemIDList.Add("VWID_S_AT_SHIELD");
            omitItemIDList.Add("VWID_S_RADAR_JAMMER");
            // キー
            omitItemIDList.Add("HOID_SLV_METAFIN");
            omitItemIDList.Add("HOID_NEPH_ELEMENT");
            omitItemIDList.Add("HOID_NEPH_NUCLEUS");
            omitItemIDList.Add("HOID_PRISM_KEY");
            omitItemIDList.Add("HOID_E'S_NOTEBOOK");
            omitItemIDList.Add("HOID_M'S_NOTEBOOK");
            omitItemIDList.Add("HOID_BOTBRAIN");
            omitItemIDList.Add("HOID_F_GRUNT_DIARY");
            omitItemIDList.Add("HOID_M_GRUNT_DIARY");
            // 特性
            omitItemIDList.Add("ENGINE_ASSIST_TURBO");
            omitItemIDList.Add("HWID_BLAST_HAMMER");
            omitItemIDList.Add("VCID_INT_DODGE");
            // 防具
            omitItemIDList.Add("HPID_ABSTRO_HEAD");
            omitItemIDList.Add("HPID_KINGS_CROWN");
            omitItemIDList.Add("HPID_DPROOF_HELMET");
            omitItemIDList.Add("HPID_HEALING_SUIT");
            omitItemIDList.Add("HPID_STUNT_SUIT");
            omitItemIDList.Add("HPID_DEATHPROOF");
            omitItemIDList.Add("HPID_DPROOF_ARMOR");
            omitItemIDList.Add("HPID_EVAP_ARMOR");
            omitItemIDList.Add("HPID_SINTERED_ARMOR");
            omitItemIDList.Add("HPID_SPACE_SUIT");
            omitItemIDList.Add("HPID_KAMIKAZE_SUIT");
            omitItemIDList.Add("HPID_POWER_DRIP");
            // 防具
            omitItemIDList.Add("HPID_TIGER_GLOVES");
            omitItemIDList.Add("HPID_GOLDEN_GLOVES");
            omitItemIDList.Add("HPID_DPROOF_GLOVES");
            omitItemIDList.Add("HPID_MEDICAL_SOCKS");
            omitItemIDList.Add("HPID_SENGOKU_SHOES");
            omitItemIDList.Add("HPID_DPROOF_BOOTS");
            omitItemIDList.Add("HPID_BAD_GIRL_BOOTS");
            omitItemIDList.Add("HPID_MERGLASSES");
            omitItemIDList.Add("HPID_SISTERS_SCARF");
            omitItemIDList.Add("HPID_RED_PENDANT");
            omitItemIDList.Add("HPID_GOLDEN_VEST");
            // 犬防具
            omitItemIDList.Add("DOG_EQ__BODY_GREEN_M");
            omitItemIDList.Add("DOG_EQ__BODY_GREEN_L");
            omitItemIDList.Add("DOG_EQ__BODY_BLACK_M");
            omitItemIDList.Add("DOG_EQ__BODY_BLACK_L");
            omitItemIDList.Add("DOG_EQ__BODY_RED_M");
            omitItemIDList.Add("DOG_EQ__BODY_RED_L");
            omitItemIDList.Add("DOG_EQ_HEAD_YELLOW_M");
            omitItemIDList.Add("DOG_EQ_HEAD_YELLOW_L");
            omitItemIDList.Add("DOG_EQ_HEAD_RED_M");
            omitItemIDList.Add("DOG_EQ_HEAD_RED_L");
            omitItemIDList.Add("DOG_EQ_HEAD_WHITE_M");
            omitItemIDList.Add("DOG_EQ_HEAD_WHITE_L");
            omitItemIDList.Add("DOG_EQ_HEAD_PINK_M");
            omitItemIDList.Add("DOG_EQ_HEAD_PINK_L");
            omitItemIDList.Add("DOG_EQ_HEAD_BLACK_M");
            omitItemIDList.Add("DOG_EQ_HEAD_BLACK_L");
            omitItemIDList.Add("DOG_EQ_HEAD_GREEN_M");
            omitItemIDList.Add("DOG_EQ_HEAD_GREEN_L");
            omitItemIDList.Add("DOG_EQ_HEAD_CAMO_M");
            omitItemIDList.Add("DOG_EQ_HEAD_CAMO_L");
            omitItemIDList.Add("DOG_EQ_TEST__HEAD_01");
            omitItemIDList.Add("DOG_EQ_TEST__HEAD_02");
            omitItemIDList.Add("DOG_EQ_TEST__BODY_01");
            omitItemIDList.Add("DOG_EQ_TEST__BODY_02");

            omitItemIDList.Add("HPID_SPACE_LABCOAT");
            omitItemIDList.Add("VWID_C_PS_BURST");
            omitItemIDList.Add("VWID_C_NS_SPARK");
            omitItemIDList.Add("VWID_M_GEO_VULCAN");
            omitItemIDList.Add("VWID_S_AMAZON_TYPHOON");
            omitItemIDList.Add("ENGINE_OLD_FRIEND_R");
            omitItemIDList.Add("HWID_DOG_WEAPON_DLC");

            omitItemIDList.Add("VWID_S_GHIDORAH_HEAD");
            omitItemIDList.Add("VWID_S_GHIDORAH_HEAD_2");
            omitItemIDList.Add("VWID_S_GHIDORAH_HEAD_3");

            // Exact, case-sensitive match; an id differing only in case or spacing is not omitted.
            if (omitItemIDList.Contains(targetItemID))
            {
                flag = true;
            }

            return flag;
        }

        // 指定されたモンスター情報を取得に出現させない
        public static bool IsOmitMonster(string targetMonsterID)
        {
            bool flag = false;
            // Same pattern as IsOmitItem, but for monster ids. Listing an id makes the method
            // return true.
            List<string> omitMonsterIDList = new List<string>();
            omitMonsterIDList.Clear();


            omitMonsterIDList.Add("EC00018");
            omitMonsterIDList.Add("EC00019");
            omitMonsterIDList.Add("EC00030");
            omitMonsterIDList.Add("EC00145");
            omitMonsterIDList.Add("EC00195");
            omitMonsterIDList.Add("EC00215");
            omitMonsterIDList.Add("EC00216");
            omitMonsterIDList.Add("EC00750");
            omitMonsterIDList.Add("EC00990");
            omitMonsterIDList.Add("EC01030");
            omitMonsterIDList.Add("EC01050");
            omitMonsterIDList.Add("EC01055");
            omitMonsterIDList.Add("EC01230");
            omitMonsterIDList.Add("EC01340");
            omitMonsterIDList.Add("EC01350");
            omitMonsterIDList.Add("EC01390");
            omitMonsterIDList.Add("EC01460");
            omitMonsterIDList.Add("EC01510");
            omitMonsterIDList.Add("EC01630");
            omitMonsterIDList.Add("EC01670");
            omitMonsterIDList.Add("EC01671");
            omitMonsterIDList.Add("EC01690");
            omitMonsterIDList.Add("EC01720");
            omitMonsterIDList.Add("EC01723");
            omitMonsterIDList.Add("EC01725");
            omitMonsterIDList.Add("EC01770");
            omitMonsterIDList.Add("EC01790");
            omitMonsterIDList.Add("EC01880");
            omitMonsterIDList.Add("EC01890");
            omitMonsterIDList.Add("EC01900");
            omitMonsterIDList.Add("EC02060");
            omitMonsterIDList.Add("EC02070");
            omitMonsterIDList.Add("EC02700");
            omitMonsterIDList.Add("EC02950");

            // AI 母艦追加
            omitMonsterIDList.Add("EC11051");
            omitMonsterIDList.Add("EC11052");
            omitMonsterIDList.Add("EC11053");
            omitMonsterIDList.Add("EC11054");
            omitMonsterIDList.Add("EC11055");

            // AI 母艦追加
            omitMonsterIDList.Add("EC11151");
            omitMonsterIDList.Add("EC11152");
            omitMonsterIDList.Add("EC11153");
            omitMonsterIDList.Add("EC11154");
            omitMonsterIDList.Add("EC11155");
            omitMonsterIDList.Add("EC11156");
            omitMonsterIDList.Add("EC11157");
            omitMonsterIDList.Add("EC11158");
            omitMonsterIDList.Add("EC11159");
            omitMonsterIDList.Add("EC11160");
            omitMonsterIDList.Add("EC11161");

            omitMonsterIDList.Add("EC03507");
            omitMonsterIDList.Add("EC02502");
            omitMonsterIDList.Add("EC00639");
            omitMonsterIDList.Add("EC00070");
            omitMonsterIDList.Add("EC02899");
            omitMonsterIDList.Add("EC01875");

            // A linear scan over the ids above; anything not listed returns false.
            if (omitMonsterIDList.Contains(targetMonsterID))
            {
                flag = true;
            }

            return flag;
        }

        //--------------------------------
        // スキルによる使用武器制限
        //--------------------------------
        // 車両用
        public static bool IsVehicleWeaponNeedSkill(string skillName)
        {
            bool flag = false;
            // Only the keys matter here; the method tests whether the skill name is present,
            // whatever value is stored with it.
            Dictionary<string, int> skillTable = new Dictionary<string, int>();

            skillTable.Add("FIRE_ALL", 1);
            skillTable.Add("MOBILE_STORM", 1);
            skillTable.Add("SKY_SPEAR", 1);
            skillTable.Add("BOLT_SPEED", 1);
            skillTable.Add("SNIPE", 1);
            skillTable.Add("BABEL_BLAST", 1);
            skillTable.Add("PURSUIT", 1);

            // Exact, case-sensitive key test; a null skillName would make ContainsKey throw
            // ArgumentNullException.
            if (skillTable.ContainsKey(skillName))
            {
                flag = true;
            }

            return flag;
        }

        // 人武器用
        public static bool IsHumanWeaponNeedSkill(string skillName)
        {
            bool flag = false;
            Dictionary<string, int> skillTable = new Dictionary<string, int>();
            // Same pattern as the vehicle table, with its own set of skill names for human
            // weapons.
            skillTable.Add("BLIND_FIRE", 1);
            skillTable.Add("SINK_OR_SWIM", 1);
            skillTable.Add("DUAL_GUN", 1);

            // Exact, case-sensitive key test; a null skillName would make ContainsKey throw
            // ArgumentNullException.
            if (skillTable.ContainsKey(skillName))
            {
                flag = true;
            }

            return flag;
        }

        //--------------------------------
        // 特性チップ　発動判定
        //--------------------------------
        // チェック
        public static ItemVehicleWeaponEntity GetTraitChipUseWeapon(ItemVehicleTraitChipEntity targetChipEntity, VehicleEntity vehicleEntity)
        {
            // null
            if (targetChipEntity == null)
            {
                // A null chip or vehicle logs a warning and returns null, so callers read null as
                // "the chip does not fire".
                Debug.LogWarning("GetTraitChipUseWeapon targetChipEntity is null.");
                return null;
            }

            // null
            if (vehicleEntity == null)
            {
                Debug.LogWarning("GetTraitChipUseWeapon vehicleEntity is null.");
                return null;
            }

            // 車両に武器をつけていない場合
            if (vehicleEntity.GetAllWeapons(false, false).Count == 0)
            {
                // With no weapons on the vehicle there is nothing to choose from, so the method
                // returns null before building any lists.
                return null;
            }

            // Positions in this list are the slot indices used for the rest of the method. Entries
            // can be null, so every use checks for null first.
            List<ItemVehicleWeaponEntity> avairableWeapons = vehicleEntity.GetAllWeapons(true, true);
            // Holds slot indices into the list above, not weapon references, so slot positions are
            // kept for the index checks later on.
            List<int> chipableWeapons = new List<int>();

            // Params[0] is truncated to int. For the slot-group process types it is one slot
            // index; for RASH it is the number of leading slots eligible.
            int rushWeaponCount = (int)targetChipEntity.MasterData.Params[0];

            // 特性の抽出を行う
            switch (targetChipEntity.MasterData.ProcessType)
            {
                // RASH accepts any usable weapon that still has ammo, in slot order.
                case ProcessType.RASH:
                    for (int i = 0; i < avairableWeapons.Count; i++)
                    {
                        if (avairableWeapons[i] != null && IsTraitChipUsableWeapon(avairableWeapons[i]) && IsBulletEmpty(avairableWeapons[i]) == false)
                        {
                            chipableWeapons.Add(i);
                        }
                    }
                    break;
                // CANNON_RASH additionally requires the master weapon type CANNON.
                case ProcessType.CANNON_RASH:
                    for (int i = 0; i < avairableWeapons.Count; i++)
                    {
                        if (avairableWeapons[i] != null && IsTraitChipUsableWeapon(avairableWeapons[i]) && avairableWeapons[i].MasterData.Type == MmItemVehicleWeapon.VehicleWeaponType.CANNON && IsBulletEmpty(avairableWeapons[i]) == false)
                        {
                            chipableWeapons.Add(i);
                        }
                    }
                    break;
                // VULCAN_RASH additionally requires the master weapon type MACHINE_GUN.
                case ProcessType.VULCAN_RASH:
                    for (int i = 0; i < avairableWeapons.Count; i++)
                    {
                        if (avairableWeapons[i] != null && IsTraitChipUsableWeapon(avairableWeapons[i]) && avairableWeapons[i].MasterData.Type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN && IsBulletEmpty(avairableWeapons[i]) == false)
                        {
                            chipableWeapons.Add(i);
                        }
                    }
                    break;
                // SE_RASH additionally requires the master weapon type SE.
                case ProcessType.SE_RASH:
                    for (int i = 0; i < avairableWeapons.Count; i++)
                    {
                        if (avairableWeapons[i] != null && IsTraitChipUsableWeapon(avairableWeapons[i]) && avairableWeapons[i].MasterData.Type == MmItemVehicleWeapon.VehicleWeaponType.SE && IsBulletEmpty(avairableWeapons[i]) == false)
                        {
                            chipableWeapons.Add(i);
                        }
                    }
                    break;
                // These types accept at most one slot: the one whose index equals rushWeaponCount,
                // and only if IsShotPossible. For example Params[0] = 1 looks only at slot 1.
                case ProcessType.RENZOKU_HASSYA:
                case ProcessType.HASON_RENZOKU:
                case ProcessType.KOKETU:
                case ProcessType.OVER_BLAST:
                case ProcessType.HEADER:
                case ProcessType.KAISIN:
                    for (int i = 0; i < avairableWeapons.Count; i++)
                    {
                        if (avairableWeapons[i] != null && IsTraitChipUsableWeapon(avairableWeapons[i]))
                        {
                            if (i == rushWeaponCount && avairableWeapons[i].IsShotPossible()) // 左から指定された位置の武器
                            {
                                chipableWeapons.Add(i);
                            }
                        }
                    }
                    break;
            }

            // A process type not listed in the switch leaves chipableWeapons empty, so the chip
            // resolves to null.
            ItemVehicleWeaponEntity result = null;

            // 武器が一つも使用できない場合
            if (chipableWeapons.Count == 0)
            {
                result = null;
            }

            //--------------------------------
            // ここから使用する武器の抽出を行う
            //--------------------------------
            else if (targetChipEntity.MasterData.ProcessType == ProcessType.RENZOKU_HASSYA ||
                targetChipEntity.MasterData.ProcessType == ProcessType.HASON_RENZOKU)
            {
                // An early return that skips the broken-weapon check below. For these two types
                // the list holds at most one index, the slot named by rushWeaponCount.
                int target = chipableWeapons[0];
                result = avairableWeapons[target];
                return result;
            }
            else
            {
                // すべての武器が壊れている場合
                bool allBroken = true;
                // Any candidate with ammo that is not LARGE_BROKEN clears allBroken. For the
                // slot-group types ammo was not checked in the switch, so an empty magazine is
                // caught here.
                for (int i = 0; i < chipableWeapons.Count; i++)
                {
                    int chipableWeapon = chipableWeapons[i];
                    if (IsBulletEmpty(avairableWeapons[chipableWeapon]) == false && avairableWeapons[chipableWeapon].RequestDamagedCondition() != BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
                    {
                        allBroken = false;
                    }
                }

                // すべての武器が壊れている場合は null
                if (allBroken == true)
                {
                    // Every candidate is either out of ammo or heavily broken, so the chip does
                    // not fire.
                    result = null;
                }
                // 特性が 特性レイジ以外
                else if (targetChipEntity.MasterData.ProcessType != ProcessType.RASH)
                {
                    // Picks the candidate with the smallest RangeDistance; strict < keeps the
                    // earlier slot on a tie. For example cannons at slot 1 (distance 20) and slot
                    // 3 (distance 15) give slot 3.
                    for (int i = 0; i < chipableWeapons.Count; i++)
                    {
                        int target = chipableWeapons[i];

                        if (avairableWeapons[target] != null)
                        {
                            // 最初の武器の場合
                            if (result == null)
                            {
                                // The first non-null candidate seeds the comparison, so later
                                // candidates only replace it if strictly shorter.
                                result = avairableWeapons[target];
                            }
                            // 二巡目以降 扇形の判定 ( 扇形を持つ武器を装備されることが前提です )
                            else if (avairableWeapons[target].MasterData.RangeDistance < result.MasterData.RangeDistance)
                            {
                                result = avairableWeapons[target];
                            }
                        }

                    }
                }
                else
                {
                    // rushWeaponCount 数だけチェックする
                    if (IsRushChipWeapon(chipableWeapons, rushWeaponCount, vehicleEntity))
                    {
                        // Runs only if at least one candidate sits in the leading rushWeaponCount
                        // slots; otherwise result stays null.
                        for (int i = 0; i < chipableWeapons.Count; i++)
                        {
                            // This warning is written once per candidate in the loop, not once per
                            // call.
                            Debug.LogWarning("必要武器数：" + rushWeaponCount);

                            // rushWeaponCount 以上はみでてはならない
                            if (chipableWeapons[i] < rushWeaponCount)
                            {
                                // Only slots below rushWeaponCount count. Example: Params[0] = 2,
                                // slot 0 at distance 30, slot 1 empty, slot 2 at distance 10 gives
                                // candidates [0, 2]. Slot 2 is skipped, so slot 0 is chosen.
                                int target = chipableWeapons[i];

                                // リストから順番に指定
                                // 範囲外を指定しない
                                if (avairableWeapons[target] != null && avairableWeapons[target].MasterData.RangeShapeType != RangeShapeType.NOT_WEAPON && avairableWeapons[target].MasterData.RangeShapeType != RangeShapeType.INTERCEPT)
                                {
                                    // 最初の武器の場合
                                    if (result == null)
                                    {
                                        // The first qualifying leading slot seeds the comparison,
                                        // and later ones replace it only if strictly shorter.
                                        result = avairableWeapons[target];
                                    }
                                    // 二巡目以降 扇形の判定 ( 扇形を持つ武器を装備されることが前提です )
                                    else if (avairableWeapons[target].MasterData.RangeDistance < result.MasterData.RangeDistance)
                                    {
                                        result = avairableWeapons[target];
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Null here means no candidates, all candidates broken or empty, or no leading slot
            // qualified for RASH.
            return result;
        }

        // 未補充の武器かどうか？
        private static bool IsBulletEmpty(ItemVehicleWeaponEntity weapon)
        {
            // Infinite ammo is never empty, whatever BulletCount holds.
            if (weapon.IsBulletInfinity == true)
            {
                return false;
            }

            // Zero or a negative count both count as empty.
            if(weapon.BulletCount <= 0)
            {
                return true;
            }

            return false;
        }


        private static bool IsTraitChipUsableWeapon(ItemVehicleWeaponEntity weaponEntity)
        {
            bool result = true;

            // INTERCEPT and NOT_WEAPON shapes are excluded from trait chips; every other shape is
            // usable.
            if (weaponEntity.MasterData.RangeShapeType == RangeShapeType.INTERCEPT)
            {
                result = false;
            }
            else if (weaponEntity.MasterData.RangeShapeType == RangeShapeType.NOT_WEAPON)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Counts how many of slots 0..needCount-1 appear in the list and returns true if at least
        /// one does. Example: needCount 2 with list [0, 2] gives a hitCount of 1, so true. A
        /// needCount of 0 or less skips the loop and returns false.
        /// </summary>
        private static bool IsRushChipWeapon(List<int> listChipWeaponMountID, int needCount, VehicleEntity vehicleEntity)
        {
            bool result = false;

            int hitCount = 0;

            for (int i = 0; i < needCount; i++)
            {
                if(listChipWeaponMountID.Contains(i))
                {
                    hitCount++;
                }
            }

            if(hitCount > 0)
            {
                result = true;
            }

            return result;
        }

        //--------------------------------
        // 点滅機能
        //--------------------------------
        public static void FlickeringStart(Animator animator)
        {
            // Enabling the Animator resumes the flicker animation from wherever it stopped.
            animator.enabled = true;
        }

        public static void FlickeringEnd(Animator animator)
        {
            // Disabling the Animator stops the animation; the colour reset below then overwrites
            // whatever value it last set.
            animator.enabled = false;

            // Requires an Image on the Animator's own GameObject, or this throws
            // NullReferenceException. The RectTransform step leads back to that same Image.
            RectTransform vehicleNameObj = animator.GetComponent<Image>().GetComponent<RectTransform>();
            // The three-argument Color constructor sets alpha to 1, so the Image ends up opaque
            // black.
            vehicleNameObj.GetComponent<Image>().color = new Color(0f, 0f, 0f);
        }

        //--------------------------------
        // 使うモデルを更新する
        //--------------------------------
        public static int SearchItemIndexForVehicle(VehicleEntity vehicle, ItemEntityBase item)
        {
            // -1 is returned when the item is not found, or when it is none of the three handled
            // types.
            int index = -1;

            if (item is ItemVehicleWeaponEntity)
            {
                // The index refers to GetAllWeapons(true, false), so a caller must index the same
                // list, fetched with the same arguments, for the result to line up.
                var weapons = vehicle.GetAllWeapons(true, false);
                for (int i = 0; i < weapons.Count; ++i)
                {
                    // The first matching slot wins; the loop stops there.
                    if (weapons[i] == item)
                    {
                        index = i;
                        break;
                    }
                }
            }
            else if (item is ItemVehicleEngineEntity)
            {
                // The same search over GetAllEngines(true, false); the returned index refers to
                // that list.
                var engines = vehicle.GetAllEngines(true, false);
                for (int i = 0; i < engines.Count; ++i)
                {
                    if (engines[i] == item)
                    {
                        index = i;
                        break;
                    }
                }
            }
            else if (item is ItemVehicleTraitChipEntity)
            {
                // The same search over GetAllTraitChip(true); the returned index refers to that
                // list.
                var chips = vehicle.GetAllTraitChip(true);
                for (int i = 0; i < chips.Count; ++i)
                {
                    if (chips[i] == item)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        //--------------------------------
        // ソート
        //--------------------------------
        public enum SortType
        {
            DEFAULT,            // 規定
            JAPANESE_SYLLABARY, // 五十音
            GET,                // 入手順
            ATTACK,             // 攻撃力
            DEFENSE,            // 防御力
            ACCURACY,           // 命中
            DODGE,              // 回避
            CRITICAL,           // クリティコル
            RANGE,              // 範囲
            MAGAZINE,           // 装弾数
            WEIGHT,             // 重量
            CAPACITY,           // 容量
            BASE_SP,            // 消費SP
            BUY_PRICE,          // 買値
            SELL_PRICE,         // 売値
            EXP,                // 獲得EXP
            GOLD,               // 獲得GOLD
        };

        public enum OrderType
        {
            ASCENDING,             // 昇順
            DESCENDING,            // 降順
            DEFAULT,               // 規定
        };

        public static string GetSortName(SortType sort, OrderType order = OrderType.ASCENDING)
        {
            // Localized labels for every sort type are fetched on each call, and only one of them
            // is used.
            Dictionary<SortType, string> sortTypeTable = new Dictionary<SortType, string>();
            sortTypeTable.Add(SortType.DEFAULT, TextUtils.GetMessage("ui_000_00_0090"));
            sortTypeTable.Add(SortType.JAPANESE_SYLLABARY, TextUtils.GetMessage("ui_000_00_0320"));
            sortTypeTable.Add(SortType.GET, TextUtils.GetMessage("ui_000_00_0321"));
            sortTypeTable.Add(SortType.ATTACK, TextUtils.GetMessage("ui_000_00_0322"));
            sortTypeTable.Add(SortType.DEFENSE, TextUtils.GetMessage("ui_000_00_0323"));
            sortTypeTable.Add(SortType.ACCURACY, TextUtils.GetMessage("ui_000_00_0324"));
            sortTypeTable.Add(SortType.DODGE, TextUtils.GetMessage("ui_000_00_0325"));
            sortTypeTable.Add(SortType.CRITICAL, TextUtils.GetMessage("ui_000_00_0326"));
            sortTypeTable.Add(SortType.RANGE, TextUtils.GetMessage("ui_000_00_0327"));
            sortTypeTable.Add(SortType.MAGAZINE, TextUtils.GetMessage("ui_000_00_0328"));
            sortTypeTable.Add(SortType.WEIGHT, TextUtils.GetMessage("ui_000_00_0329"));
            sortTypeTable.Add(SortType.CAPACITY, TextUtils.GetMessage("ui_000_00_0330"));
            sortTypeTable.Add(SortType.BASE_SP, TextUtils.GetMessage("ui_000_00_0331"));
            sortTypeTable.Add(SortType.BUY_PRICE, TextUtils.GetMessage("ui_000_00_0332"));
            sortTypeTable.Add(SortType.SELL_PRICE, TextUtils.GetMessage("ui_000_00_0333"));
            sortTypeTable.Add(SortType.EXP, TextUtils.GetMessage("ui_000_00_0334"));
            sortTypeTable.Add(SortType.GOLD, TextUtils.GetMessage("ui_000_00_0335"));

            Dictionary<OrderType, string> orderTypeTable = new Dictionary<OrderType, string>();

            orderTypeTable.Add(OrderType.ASCENDING, TextUtils.GetMessage("ui_000_00_0300"));
            orderTypeTable.Add(OrderType.DESCENDING, TextUtils.GetMessage("ui_000_00_0301"));
            orderTypeTable.Add(OrderType.DEFAULT, TextUtils.GetMessage("ui_000_00_0302"));

            // The two labels are joined with no separator; for example ATTACK with DESCENDING
            // yields the text of message 0322 followed by that of 0301.
            return sortTypeTable[sort] + orderTypeTable[order];
        }

        //--------------------------------
        // ソートパラメータを取得する
        // マガジンが無限弾の武器に関しては MaxInt を返します
        //--------------------------------
        public static int GetSortParamMagazine(ItemVehicleWeaponEntity itemVehicleWeapon)
        {
            // Infinite-ammo weapons return int.MaxValue, so they sort after every finite magazine
            // in ascending order.
            return itemVehicleWeapon.IsBulletInfinity ? int.MaxValue : itemVehicleWeapon.MasterData.Magazine;
        }

        public static int GetSortParamMagazine(ItemVehicleWeaponMasterData itemVehicleWeapon)
        {
            // The master-data overload has no infinite flag, so it reads a Magazine of 0 as
            // infinite and returns int.MaxValue.
            return itemVehicleWeapon.Magazine == 0 ? int.MaxValue : itemVehicleWeapon.Magazine;
        }

        //--------------------------------
        // 武器種類名取得
        //--------------------------------
        public static string GetHumanWeaponRangeName(ItemHumanWeaponEntity humanWeaponEntity)
        {
            if (humanWeaponEntity == null)
            {
                // A null entity returns a visible error text instead of throwing.
                return "Error ItemHumanWeaponEntity Null";
            }
            return GetWeponRangeName(humanWeaponEntity.MasterData.RangeShapeType, humanWeaponEntity.MasterData.RangeSize, humanWeaponEntity.MasterData.AimCount, humanWeaponEntity.MasterData.FireCount);
        }

        public static string GetVehicleWeaponRangeName(ItemVehicleWeaponEntity vehicleWeaponEntity)
        {
            if (vehicleWeaponEntity == null)
            {
                // A null entity returns a visible error text instead of throwing.
                return "Error ItemVehicleWeaponEntity Null";
            }

            string result = "";

            // These two item ids get fixed labels instead of a description built from their range
            // data.
            if (vehicleWeaponEntity.MasterData.ItemId == "VWID_S_EXOSUIT_HULK")
            {
                result = "積載UP";
            }
            else if (vehicleWeaponEntity.MasterData.ItemId == "VWID_S_MAIN_CANNON_SUPPORT")
            {
                result = "兵器威力UP";
            }
            else
            {
                result = GetWeponRangeName(vehicleWeaponEntity.MasterData.RangeShapeType, vehicleWeaponEntity.MasterData.RangeSize, vehicleWeaponEntity.MasterData.AimCount, vehicleWeaponEntity.MasterData.FireCount);
            }

            return result;
        }

        private static string GetWeponRangeName(RangeShapeType rangeShapeType, float rangeSize, int aimCount, int fireCount)
        {
            // Starts empty; the shape label and the count suffixes are appended below.
            string result = "";

            Dictionary<RangeShapeType, string> shapeTable = new Dictionary<RangeShapeType, string>();
            shapeTable.Add(RangeShapeType.SINGLE, "単体");
            shapeTable.Add(RangeShapeType.WHOLE_AREA, "全体");
            shapeTable.Add(RangeShapeType.CIRCLE_AREA, "円形");
            shapeTable.Add(RangeShapeType.SECTOR_AREA, "扇形");
            shapeTable.Add(RangeShapeType.BELTLIKE_AREA, "貫通");
            shapeTable.Add(RangeShapeType.INTERCEPT, "迎撃");
            shapeTable.Add(RangeShapeType.NOT_WEAPON, "非武器");
            shapeTable.Add(RangeShapeType.SUICIDE_BOMB, "円形自爆");
            shapeTable.Add(RangeShapeType.RECOVER_MACHINE, "マシン");
            shapeTable.Add(RangeShapeType.FRIENDLY_ARMY_ALL, "仲間全");
            shapeTable.Add(RangeShapeType.FRIENDLY_ARMY_OTHER_ME, "自分以外の仲間");

            // A shape missing from this table leaves the base label empty, though count suffixes
            // may still be appended.
            if (shapeTable.ContainsKey(rangeShapeType))
            {
                result = shapeTable[rangeShapeType];
            }

            // 円形範囲武器の場合小中大を入れる
            if (rangeShapeType == RangeShapeType.CIRCLE_AREA)
            {
                // Size thresholds: below 11 is "小", 11 up to but not including 30 is "中", and 30
                // or more is "大". For example a size of 11 gives "中".
                if (rangeSize < 11f)
                {
                    result += "小";
                }
                else if (rangeSize < 30f)
                {
                    result += "中";
                }
                else
                {
                    result += "大";
                }
            }


            // 迎撃の場合は回数を表示しない
            if (rangeShapeType != RangeShapeType.INTERCEPT)
            {
                // An aimCount of 0 or less appends nothing.
                if (aimCount > 0)
                {
                    result += aimCount + "回";
                }

                // 単体以外の場合
                if (rangeShapeType != RangeShapeType.SINGLE && rangeShapeType != RangeShapeType.INTERCEPT)
                {
                    // Example: CIRCLE_AREA, size 20, aimCount 2 and fireCount 3 give "円形中2回3発ずつ".
                    // SINGLE with aimCount 1 gives "単体1回", and INTERCEPT gives just "迎撃".
                    result += fireCount + "発ずつ";
                }
            }

            return result;
        }

        /// <summary>Slots of the six-element button guide, in the order the menus fill them.</summary>
        public enum ElementType { TYPE_B, TYPE_A, TYPE_R1, TYPE_L1, TYPE_R2, TYPE_L2 }

        //--------------------------------
        // ボタンアイコン
        //--------------------------------
        public enum IconType
        {
            TYPE_L,
            TYPE_R,
            TYPE_ZL,
            TYPE_ZR,
            TYPE_X,
            TYPE_Y,
            TYPE_A,
            TYPE_B,
            TYPE_PLUS,
            TYPE_MINUS
        }

        public static string GetButtonIconName(IconType iconType, bool notSwapped = false)
        {
            // The result depends only on iconType; notSwapped does not affect which label is
            // returned.
            return GetIconTextSwitch(iconType);
        }

        private static string GetIconTextSwitch(IconType iconType)
        {
            string result = "";

            // The default case is reached only by values outside the enum, such as one cast from
            // an int.
            switch (iconType)
            {
                case IconType.TYPE_L:
                    result = "L";
                    break;
                case IconType.TYPE_R:
                    result = "R";
                    break;

                case IconType.TYPE_ZL:
                    result = "ZL";
                    break;

                case IconType.TYPE_ZR:
                    result = "ZR";
                    break;

                case IconType.TYPE_X:
                    result = "X";
                    break;

                case IconType.TYPE_Y:
                    result = "Y";
                    break;

                case IconType.TYPE_A:
                    result = "A";
                    break;

                case IconType.TYPE_B:
                    result = "B";
                    break;

                case IconType.TYPE_PLUS:
                    result = "+";
                    break;

                case IconType.TYPE_MINUS:
                    result = "-";
                    break;

                default:
                    result = "Error";
                    break;
            }

            return result;
        }

        private static string GetIconTextPS4(IconType iconType)
        {
            string result = "";

            // Gives the alternate controller labels: L and R become L1 and R1, and ZL and ZR
            // become L2 and R2. X, Y, A and B become shape glyphs, and PLUS and MINUS have no
            // glyph.
            switch (iconType)
            {
                case IconType.TYPE_L:
                    result = "L1";
                    break;

                case IconType.TYPE_R:
                    result = "R1";
                    break;

                case IconType.TYPE_ZL:
                    result = "L2";
                    break;

                case IconType.TYPE_ZR:
                    result = "R2";
                    break;

                case IconType.TYPE_X:
                    result = "△";
                    break;

                case IconType.TYPE_Y:
                    result = "□";
                    break;

                case IconType.TYPE_A:
                    result = "〇";
                    break;

                case IconType.TYPE_B:
                    result = "×";
                    break;

                case IconType.TYPE_PLUS:
                    result = "";
                    break;

                case IconType.TYPE_MINUS:
                    result = "";
                    break;

                default:
                    result = "Error";
                    break;
            }

            return result;
        }

        public static void UpdateAllVehicleName()
        {
            // Refreshes both menus' vehicle name displays, in this order, through their static
            // UpdateVehicleName methods.
            StatusMenu.UpdateVehicleName();
            StatusVehicleMenu.UpdateVehicleName();
        }
    }
}
