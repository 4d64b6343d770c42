/*
 * Keeps the weapon model on a dog's mount in step with the item equipped in one slot. Update
 * checks the slot each frame. When the equipped item id differs from the one last seen, it clears
 * the three mount points and starts LoadAssetCoroutine. That coroutine instantiates the prefab,
 * parents it under the mount for the item's weapon category, shows that category's mount model and
 * preloads the bullet effects before marking the mount ready. An empty slot hides all mount models
 * instead. While m_loading is set, Update checks nothing, and a queue lets a newer load request
 * take over from a running one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dogs.Core;
using Dogs.Master;
using Dogs.Item;
using Garvaren.Core;
using Garvaren.Library;
using Garvaren.Fx;

namespace Dogs.Character
{
    public class DogMount : MonoBehaviour
    {
        [SerializeField]
        private DogBrain m_me;
        [SerializeField]
        private CharacterEntity.EquipSlot m_slot;
        [SerializeField]
        private GameObject m_cannonMountModel;
        [SerializeField]
        private GameObject m_machinegunMountModel;
        [SerializeField]
        private GameObject m_seMountModel;
        [SerializeField]
        private Transform m_cannon;
        [SerializeField]
        private Transform m_machinegun;
        [SerializeField]
        private Transform m_se;
        [System.NonSerialized]
        private WeaponBehavior m_weapon;

        /// <summary>
        /// Id of the item whose model was last requested, or null once the slot has been handled as
        /// empty; Update compares it with the equipped item to detect a change.
        /// </summary>
        private string m_atLastFrame = "(NOT_INITIALIZED)";
        private bool m_loading;
        private bool m_ready;
        /// <summary>
        /// Set once the empty-slot branch has run; together with a null m_atLastFrame it keeps that
        /// branch from repeating every frame.
        /// </summary>
        private bool m_firstSetup;

        /// <summary>
        /// Pending load coroutines. A running load checks this at three points; when something is
        /// waiting, it starts the oldest entry and stops itself, so only the last request in a
        /// chain runs to completion.
        /// </summary>
        private Queue<IEnumerator> m_loadingQueue = new Queue<IEnumerator>();

        public bool IsReady()
        {
            return m_ready;
        }

        private void Update()
        {
            if (false == GameManager.IsReady())
            {
                return;
            }
            if (false == m_me.IsInitialized)
            {
                return;
            }
            // No change is detected while a load is in progress; the equipped item is compared
            // again once LoadAssetCoroutine clears m_loading.
            if (m_loading)
            {
                return;
            }

            if (m_me.GetEntity().GetEquipmentId(m_slot) > 0)
            {
                ItemEntity item = m_me.GetEntity().GetEquipment(m_slot);
                if (item.ItemId != m_atLastFrame)
                {
                    RemoveModel();
                    LoadAsset(item);
                }
            }
            else
            {
                // Runs on the first frame with an empty slot, and afterwards only after an item
                // had been mounted, since this branch leaves m_firstSetup true and m_atLastFrame
                // null.
                if (m_firstSetup == false || !string.IsNullOrEmpty(m_atLastFrame))
                {
                    RemoveModel();
                    m_cannonMountModel.SetActive(false);
                    m_machinegunMountModel.SetActive(false);
                    m_seMountModel.SetActive(false);
                    m_atLastFrame = null;
                    m_ready = true;
                    m_firstSetup = true;
                }
            }
        }

        private void RemoveModel()
        {
            RemoveChildren(m_cannon);
            RemoveChildren(m_machinegun);
            RemoveChildren(m_se);
        }

        private void RemoveChildren(Transform p)
        {
            // Destroy is deferred to the end of the frame, so the children can be enumerated while
            // they are being destroyed.
            foreach (Transform c in p)
            {
                Destroy(c.gameObject);
            }
        }

        private void LoadAsset(ItemEntity item)
        {
            // Recorded before loading starts, so the next Update sees no change for this item and
            // does not start a second load.
            m_atLastFrame = item.ItemId;
            m_ready = false;
            if (false == m_loading)
            {
                m_loading = true;
                StartCoroutine(LoadAssetCoroutine(item));
            }
            else
            {
                m_loadingQueue.Enqueue(LoadAssetCoroutine(item));
            }
        }

        private IEnumerator LoadAssetCoroutine(ItemEntity item)
        {
            MmItem.Param mmItem = item.GetMmItem();
            // Example: A is loading while B and then C are queued. A reaches a check and starts B;
            // B sees C still queued, starts it and exits; C runs to the end and clears m_loading.
            if (m_loadingQueue.Count > 0)
            {
                StartCoroutine(m_loadingQueue.Dequeue());
                yield break;
            }

            GameObject instance = null;
            AssetUtils.Instantiate(mmItem.AssetName, instantiated =>
            {
                instance = instantiated;
            });
            // Waits for the instantiation callback; if the callback never supplies a non-null
            // object, this coroutine stays here and the mount never becomes ready.
            yield return new WaitUntil(() => instance != null);

            if (m_loadingQueue.Count > 0)
            {
                StartCoroutine(m_loadingQueue.Dequeue());
                yield break;
            }

            Transform parent;
            // Exactly one of the three mount models is shown, matching the category; any other
            // category throws.
            switch (mmItem.Categoly)
            {
                case WeaponCategoly.CANNON:
                    parent = m_cannon;
                    m_cannonMountModel.SetActive(true);
                    m_machinegunMountModel.SetActive(false);
                    m_seMountModel.SetActive(false);
                    break;

                case WeaponCategoly.MACHINEGUN:
                    parent = m_machinegun;
                    m_cannonMountModel.SetActive(false);
                    m_machinegunMountModel.SetActive(true);
                    m_seMountModel.SetActive(false);
                    break;

                case WeaponCategoly.SE:
                    parent = m_se;
                    m_cannonMountModel.SetActive(false);
                    m_machinegunMountModel.SetActive(false);
                    m_seMountModel.SetActive(true);
                    break;

                default:
                    throw new System.NotImplementedException(string.Format("WeaponCategoly '{0}' is not implemented.", mmItem.Categoly));
            }

            // The local transform is reset so the model sits exactly on the mount point, and the
            // object is named from the item id and entity id joined by a colon.
            instance.transform.parent = parent;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;
            instance.gameObject.name = string.Format("{0}:{1}", item.ItemId, item.EntityId);

            WeaponBehavior behavior = instance.GetComponent<WeaponBehavior>();
            m_weapon = behavior;

            // Effects for the item's bullets are loaded one at a time, each waited on before the
            // next, so IsReady turns true only after all of them are usable.
            IReadOnlyList<string> fxIds = BulletSource.CollectFxId(item, 0);
            foreach (string fxId in fxIds)
            {
                FxManager.Instance.Load(fxId);
                yield return new WaitUntil(() => FxManager.Instance.IsReady(fxId));
            }

            if (m_loadingQueue.Count > 0)
            {
                StartCoroutine(m_loadingQueue.Dequeue());
                yield break;
            }

            // Clearing m_loading here lets Update compare the slot again on its next frame.
            m_ready = true;
            m_loading = false;
        }

        /// <summary>
        /// Null until a load has finished with a prefab that carries WeaponBehavior; otherwise it
        /// holds the most recently loaded weapon.
        /// </summary>
        public WeaponBehavior GetWeapon()
        {
            return m_weapon;
        }
    }

}
