/*
 * Drives a pickup lying on the map: it holds the item it stands for, spawns a grade effect and a
 * name tag, bounces its model when dropped, and on pickup decides whether the inventory can take
 * the item. Create instantiates the asset through a callback, then positions it, calls Initialize
 * and starts the bounce through OnDrop. OnPickUp either hands the item to GetItem, which plays a
 * sound, moves it into the inventory and destroys the object, or refuses it, bounces it again and
 * shows a warning. Items of type OTHER, apart from one excluded id, are picked up as soon as
 * something enters the trigger.
 */
using System.Collections;
using System.Collections.Generic;
using Garvaren.Core;
using Garvaren.Library;
using Dogs.Core;
using Dogs.Master;
using UnityEngine;
using Dogs.Item;
using Dogs.UI;
using Garvaren.UI;
namespace Dogs.Map
{
    public class DropItem : MonoBehaviour
    {
        // 浮遊物の最高高度[m]
        private const float TOP_HEIGHT = 1.5f;
        // 浮遊動作の時間[sec]
        private const float DURATION = 0.05f;
        // 浮遊物モデルのルート
        [SerializeField]
        private Transform m_modelRoot = null;
        /// <summary>
        /// Effect prefabs by grade: index 0 NORMAL, 1 BLUE, 2 GREEN, 3 ORANGE, 4 VIOLET;
        /// GenerateEffect reads all five, so the list needs at least five entries.
        /// </summary>
        [SerializeField]
        [Header("エフェクト")]
        private List<GameObject> _listEffect = new List<GameObject>();
        // アイテム
        private ItemEntity m_itemEntity = null;
        // 削除まで浮遊状態
        private IEnumerator m_popping = null;
        // 表示位置
        private float m_height = 0;
        
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="itemEntity">アイテム情報</param>
        public void Initialize(ItemEntity itemEntity)
        {
            // 取得したアイテム情報
            m_itemEntity = itemEntity;

            // 浮遊物に名称テロップ生成
            if (MenuManager.Instance != null && itemEntity != null)
                MenuManager.Instance.CreateDropItemNameTag(gameObject, itemEntity);

            // エフェクト生成
            GenerateEffect();

            // ミニマップマーカー設定
            if (UiUtils.GetModScoreColorType(itemEntity.GetModTotalScore()) != UiUtils.ColorType.NORMAL)
                MiniMapController.AddDropItemMarker(gameObject);
        }

        /// <summary>
        /// エフェクト生成
        /// </summary>
        private void GenerateEffect()
        {
            // Rebuilt on each call; the grade derived from the item's mod total score picks which
            // effect is spawned as a child of this object.
            Dictionary<UiUtils.ColorType, GameObject> dicGrade = new Dictionary<UiUtils.ColorType, GameObject>();
            dicGrade.Add(UiUtils.ColorType.NORMAL, _listEffect[0]);
            dicGrade.Add(UiUtils.ColorType.BLUE, _listEffect[1]);
            dicGrade.Add(UiUtils.ColorType.GREEN, _listEffect[2]);
            dicGrade.Add(UiUtils.ColorType.ORANGE, _listEffect[3]);
            dicGrade.Add(UiUtils.ColorType.VIOLET, _listEffect[4]);


            UiUtils.ColorType colorType = UiUtils.GetModScoreColorType(m_itemEntity.GetModTotalScore());

            if (dicGrade.ContainsKey(colorType) == true)
            {
                GameObject grade = dicGrade[colorType];
                // A null slot in the list means that grade gets no effect.
                if (grade != null)
                {
                    GameObject effect = Instantiate(grade, transform);
                }
            }
        }
        /// <summary>
        /// 拾った時のリアクション
        /// </summary>
        public void OnPickUp()
        {
            // インベントリ満タン判定
            var inventory = Singleton<InventoryManager>.Instance;

            // Both flags start permissive; the checks below only clear isGetItem, and
            // isOverItemCount decides which warning is shown.
            bool isGetItem = true;
            bool isOverItemCount = false;

            // 10個以上所持している程度しかチェックしていない
            if (m_itemEntity.ItemId != "DOID_EXTEND_ITEM_025")
            {
                // Disposable and other items stack, so they are refused once the stack limit check
                // reports the maximum.
                if ((m_itemEntity.ItemType == ItemType.DISPOSABLE) || (m_itemEntity.ItemType == ItemType.OTHER))
                {
                    // スタックするアイテムの場合、10個以上所持していたら取らない
                    if (InventoryManager.Instance.IsStackInventoryDisposableItemMax(m_itemEntity.ItemId) == true)
                    {
                        isGetItem = false;
                        // This stays true even if the inventory is also full, so the item-count
                        // warning takes precedence over the inventory warning.
                        isOverItemCount = true;
                    }
                }

                // インベントリが一杯
                if (InventoryManager.Instance.IsInventoryMax())
                {
                    // A full inventory still accepts a stackable item that already has a slot;
                    // every other type is refused.
                    if ((m_itemEntity.ItemType == ItemType.DISPOSABLE) || (m_itemEntity.ItemType == ItemType.OTHER))
                    {
                        if (InventoryManager.Instance.IsFindInventory(m_itemEntity.ItemId) == false)
                        {
                            isGetItem = false;
                        }
                    }
                    else
                    {
                        isGetItem = false;
                    }
                }
            }


            if (isGetItem == false)
            {
                // A refused item bounces again in place rather than being removed.
                OnDrop();
                if (isOverItemCount == true)
                {
                    // アイテム最大所持数エラー表示
                    MenuManager.Instance.OverItemCountWarning(true);
                }
                else
                {
                    // インベントリ満杯エラー表示
                    MenuManager.Instance.OverInventoryWarning(true);
                }
            }
            else
            {
                GetItem();
                // The tutorial check runs only after a successful pickup.
                DropItemGetTutorial(m_itemEntity.ItemId);
            }
        }

        /// <summary>
        /// Opens the equip tutorial for a few specific item ids on pickup, unless another tutorial
        /// window is already open.
        /// </summary>
        private void DropItemGetTutorial(string itemID)
        {
            // 所定のTUTがすでに開かれているときは処理を抜ける
            if (MenuManager.Instance.IsActiveTutorialWindow() == true)
            {
                return;
            }

            // Both tables are built per call and must share keys; an id missing from either one
            // shows nothing.
            Dictionary<string, string> tutorialList = new Dictionary<string, string>();
            tutorialList.Add("VWID_M_7MM_MACHINE_GUN_FAKE", "TUTORIAL_MACHINEGUN_A_EQUIP");
            tutorialList.Add("VWID_M_9MM_MACHINE_GUN_FAKE", "TUTORIAL_MACHINEGUN_B_EQUIP");
            tutorialList.Add("VWID_C_105MM_CANNON_FAKE", "TUTORIAL_CANNON_EQUIP");
            tutorialList.Add("VWID_S_AT_MISSILE_FAKE", "TUTORIAL_MISSILE_AT_EQUIP");
            tutorialList.Add("DOID_HEAL_CAPSULE", "TUTORIAL_ITEM_CAPSALE_EQUIP");
            tutorialList.Add("DPID_POCHI_WEAR_FAKE", "TUTORIAL_PROTECTOR_EQUIP");
            tutorialList.Add("DOID_EXTEND_ITEM_021", "TUTORIAL_BULLET_ITEM");

            Dictionary<string, string> questList = new Dictionary<string, string>();
            questList.Add("VWID_M_7MM_MACHINE_GUN_FAKE", "QUEST_010");
            questList.Add("VWID_M_9MM_MACHINE_GUN_FAKE", "QUEST_020");
            questList.Add("VWID_C_105MM_CANNON_FAKE", "QUEST_030");
            questList.Add("VWID_S_AT_MISSILE_FAKE", "QUEST_040");
            questList.Add("DOID_HEAL_CAPSULE", "QUEST_040");
            questList.Add("DPID_POCHI_WEAR_FAKE", "QUEST_070");
            questList.Add("DOID_EXTEND_ITEM_021", "QUEST_010");


            // itemIDにチュートリアル登録がある場合
            if (tutorialList.ContainsKey(itemID) == true && questList.ContainsKey(itemID) == true)
            {
                // For example DOID_HEAL_CAPSULE gives strKey TUTORIAL_ITEM_CAPSALE_EQUIP, read as
                // flag F_TUTORIAL_ITEM_CAPSALE_EQUIP_OPENED, with quest flag SF_QUEST_040.
                string strKey = "";
                // チュートリアル名取得
                strKey = tutorialList[itemID];
                // チュートリアルコメントシステムフラグ
                int defSF = FlagManager.GetIntegerFlag("F_" + strKey + "_OPENED");
                // 対象のクエストを進行中
                int questSF = FlagManager.GetIntegerFlag("SF_" + questList[itemID]);


                // コメント未閲覧
                if (defSF == 0 && questSF < 3 && strKey != "")
                {
                    // Shown only when the opened flag is 0 and the quest flag is below 3.
                    MenuManager.Instance.OpenTutorialWindow(strKey);
                }

            }
        }
        /// <summary>
        /// 浮遊物をドロップした時のリアクション
        /// </summary>
        public void OnDrop()
        {
            // Without a model root nothing bounces and the call does nothing.
            if (m_modelRoot != null)
            {
                // 浮遊状態ダブルスタート防止
                if (m_popping != null)
                    StopCoroutine(m_popping);

                // 浮遊状態
                m_popping = Popping();
                // The enumerator is kept so a later drop can stop this one before restarting.
                StartCoroutine(m_popping);
            }
        }

        /// <summary>
        /// 浮遊状態
        /// </summary>
        /// <returns></returns>
        private IEnumerator Popping()
        {
            Vector3 pos = Vector3.zero;

            // 表示座標のリセット
            m_height = 0;

            // 浮遊タイマー 経過時間
            float t = 0;

            // 一定時間経過するまで浮遊物の高さを計算する
            do
            {
                // Advances by TimeManager.RealDeltaTime and is clamped so the last frame lands
                // exactly on DURATION, which also ends the loop.
                t = Mathf.Clamp(t + TimeManager.RealDeltaTime, 0, DURATION);

                // 浮遊物の高さを計算する sinのグラフ上で移動
                float radian = Mathf.PI * t / DURATION;
                // Half a sine period over DURATION: height 0 at start, TOP_HEIGHT 1.5 at 0.025 s,
                // back to 0 at 0.05 s.
                m_height = Mathf.Sin(radian) * TOP_HEIGHT;

                // y座標を更新
                pos.y = m_height;
                m_modelRoot.localPosition = pos;

                yield return null;
            } while (t < DURATION);
            // Cleared once finished, so OnDrop's null check sees no running bounce.
            m_popping = null;
        }

        /// <summary>
        /// 浮遊物を取得したときのリアクション
        /// </summary>
        public void GetItem()
        {
            // ジュエルなど、アイテムの名前通りだとボイスがつかない
            if (m_itemEntity.ItemType == ItemType.WEAPON || m_itemEntity.ItemType == ItemType.PROTECTOR
                || m_itemEntity.ItemType == ItemType.COLLAR || m_itemEntity.ItemType == ItemType.ACCESSORY)
            {
                // Equipment types get a voice line, money gets the coin sound, everything else
                // gets the generic pickup sound.
                SoundManager.Instance.PlayVoice("VOICE_JOY");
            }
            else if (m_itemEntity.ItemType == ItemType.MONEY)
            {
                SoundManager.Instance.PlaySe("GET_MONEY", SoundManager.SeType.COMMON);
            }
            else
            {
                const string ItemPickUpSe = "DROP_ITEM_GET";
                SoundManager.Instance.PlaySe(ItemPickUpSe);
            }

            // The item is handed to the inventory before the object is scheduled for destruction.
            InventoryManager.Instance.SendToInventoryAutoDivide(m_itemEntity);

            Destroy(gameObject);
        }

        /// <summary>
        /// ドロップアイテム情報取得
        /// </summary>
        /// <returns></returns>
        public ItemEntity GetItemEntity()
        {
            return m_itemEntity;
        }

        // 拾われた判定
        private void OnTriggerEnter(Collider colider)
        {
            // Contacts before Initialize has set an item are ignored.
            if (m_itemEntity == null)
                return;

            // Only OTHER items, minus this one excluded id, are collected on contact; other types
            // are not picked up by this trigger.
            if (m_itemEntity.ItemId != "DOID_EXTEND_ITEM_025" && m_itemEntity.ItemType == ItemType.OTHER)
            {
                var inventory = Singleton<InventoryManager>.Instance;

                if (GetItemEntity() != null)
                {
                    OnPickUp();
                }
            }
        }

        public delegate void Callback(GameObject obj);

        public static void Create(ItemEntity itemEntity, Vector3 position, string assetName, Callback createCallback = null)
        {
            // The asset arrives through a callback, so Create returns before the object exists.
            AssetUtils.Instantiate(assetName, delegate (GameObject instance)
            {
                // A failed load skips the caller's callback entirely.
                if (instance == null)
                    return;

                DropItem dropItem = instance.GetComponent<DropItem>();
                // An asset without a DropItem component is destroyed and the callback is not
                // invoked.
                if (dropItem == null)
                {
                    Destroy(instance);
                    return;
                }


                // Position, then item data, then the bounce; the caller's callback receives the
                // object only after all three are done.
                instance.transform.position = position;
                dropItem.Initialize(itemEntity);
                dropItem.OnDrop();

                if (createCallback != null)
                    createCallback(instance);
            });
        }
    }
}
