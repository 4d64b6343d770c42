/*
 * Dresses a dog model from its equipment and attaches its weapon. RefreshEquipmentsAsync first
 * hides every outfit part under the dress root. It then shows the collar, body part and weapon
 * that match the entity's equipment, using defaults for empty slots. RefreshDress shows one part
 * by name, and RefreshWeapon loads and mounts the weapon asset asynchronously. The current weapon
 * is kept in a field so later refreshes can reuse or replace it. RefreshEquipments wraps the
 * callback form for use in coroutines.
 */
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Library;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Character
{
    [DisallowMultipleComponent, SelectionBase]
    public class DogBehavior : HumanBehavior
    {
        // 首のデフォルトモデル
        const string DOG_DEFAULT_MODEL_NECK = "collar07_brown";

        // 未装着防止に白無地の服を用意しておく
        const string DOG_DEFAULT_MODEL_BODY = "vest00";

        // ロケーター検索名
        const string MOUNT_LOCATOR_NAME = "__MOUNT";

        // 着せ替えリグのルートオブジェクト。子オブジェクトをアクティブにして見た目を変える
        [Header("Dog Settings"), SerializeField]
        Transform _dressParent;

        // 武器の親オブジェクト
        [SerializeField]
        Transform _mount;

        // 現在持ってる武器
        HumanWeaponBehavior _weaponBehavior = null;

        protected override void Awake()
        {
            base.Awake();
        }
        
        /// <summary>
        /// 装備の着せ替え
        /// </summary>
        /// <param name="completed">完了後、呼ばれます</param>
        public IEnumerator RefreshEquipments(UnityAction<HumanWeaponBehavior> completed)
        {
            bool done = false;
            // Waits on a flag instead of forwarding the callback argument. It then reports the
            // stored weapon field, which is whatever weapon the refresh left mounted, or null.
            RefreshEquipmentsAsync((weaponBehavior) =>
            {
                done = true;
            });
            yield return new WaitUntil(() => done);

            completed?.Invoke(_weaponBehavior);
        }
        public void RefreshEquipmentsAsync(UnityAction<HumanWeaponBehavior> completed = null)
        {
            var entity = GetComponent<HumanBrain>().GetEntity();

            // 着せ替えパーツをいったん全部非表示にする
            foreach (Transform t in _dressParent)
            {
                t.gameObject.SetActive(false);
            }

            // まだ未所持のものはデフォルトの首輪で代用
            if (GameManager.Instance.GetHumanEntity(entity.EntityId) == null)
            {
                // An entity that GameManager cannot find gets only the default collar. The body
                // stays hidden, no weapon is loaded, and the callback gets null.
                RefreshDress(DOG_DEFAULT_MODEL_NECK);
                completed?.Invoke(null);
            }
            else
            {
                // 首のドレス
                var protectorAccessory = entity.GetProtectorAccessory(0);
                RefreshDress(protectorAccessory != null ? protectorAccessory.MasterData.AssetName : DOG_DEFAULT_MODEL_NECK);

                // アイアンベースでは体と武器は外す
                if (MapJumpManager.Instance.CurrentSceneName != Const.IRONBASE_SCENE)
                {
                    // 体のドレス
                    var protectorBody = entity.GetProtectorBody();
                    RefreshDress(protectorBody != null ? protectorBody.MasterData.AssetName : DOG_DEFAULT_MODEL_BODY);

                    // 武器を装着
                    RefreshWeapon(entity.GetWeapon(0), (weaponBehavior) =>
                    {
                        // The mount is shown only when a weapon ended up attached, so an empty
                        // slot leaves it hidden.
                        _mount.gameObject.SetActive(_weaponBehavior != null);
                        completed?.Invoke(_weaponBehavior);
                    });
                }
                else
                {
                    // In the iron base scene, a held weapon is destroyed rather than hidden, so
                    // the next refresh elsewhere must load it again.
                    if (_weaponBehavior != null)
                    {
                        Destroy(_weaponBehavior.gameObject);
                        _weaponBehavior = null;
                    }
                    _mount.gameObject.SetActive(false);
                    completed?.Invoke(null);
                }
            }
        }
        void RefreshDress(string name)
        {
            // Find with a plain name searches direct children only. An asset name with no matching
            // child shows nothing and raises no error.
            var target = _dressParent.Find(name);
            if (target != null) { target.gameObject.SetActive(true); }
        }
        void RefreshWeapon(ItemHumanWeaponEntity weaponEntity, UnityAction<HumanWeaponBehavior> completed)
        {
            if (_weaponBehavior != null)
            {
                // A held weapon is kept only if it belongs to the same entity. Otherwise it is
                // destroyed so a new one can be loaded.
                if (_weaponBehavior.Entity != weaponEntity)
                {
                    Destroy(_weaponBehavior.gameObject);
                    _weaponBehavior = null;
                }
            }
            // Loading starts only when nothing is held and the entity has an item id. Otherwise
            // the callback runs at once with the current weapon, which may be null.
            if (_weaponBehavior == null && weaponEntity != null && !string.IsNullOrEmpty(weaponEntity.ItemId))
            {
                AssetUtils.LoadAsset<GameObject>(
                    weaponEntity.MasterData.AssetName,
                    (prefab) =>
                    {
                        // The weapon is parented to the locator found by name on this object, not
                        // to the _mount field. Its local transform is reset so it sits exactly on
                        // the locator.
                        var parent = LocatorFinder.Find(this.gameObject, MOUNT_LOCATOR_NAME);
                        var behavior = GameObject.Instantiate(prefab, parent).GetComponent<HumanWeaponBehavior>();

                        // マウントロケーターから0オフセットで親付け
                        behavior.transform.localPosition = Vector3.zero;
                        behavior.transform.localRotation = Quaternion.identity;
                        behavior.transform.localScale = Vector3.one;

                        behavior.name = weaponEntity.ItemId;
                        behavior.SetWeaponEntity(weaponEntity);

                        _weaponBehavior = behavior;

                        //ディザリングが機能しているのでレンダラーリスト等を再登録
                        this.GetComponent<CharacterDitherFade>().Refresh();

                        completed?.Invoke(behavior);
                    });
            }
            else
            {
                completed?.Invoke(_weaponBehavior);
            }
        }
    }
}
