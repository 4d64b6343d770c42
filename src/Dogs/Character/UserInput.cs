/*
 * Reads one Rewired player's controls and drives a dog character each LateUpdate. It handles
 * movement relative to the camera through the NavMeshAgent, dodging, lock-on, interaction,
 * collecting all items while a button is held, weapon fire, item and trap commands, reloads and
 * disposable items. Controller 0 alone fires weapons and updates the lock-on HUD. Controller 1
 * skips lock-on and interaction. Any controller other than 0 uses its buttons to place items and
 * traps. Start registers the dog with GameManager once the game is ready and, outside dog-view
 * mode, waits for dungeon generation.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using Dogs.Core;
using Dogs.Map;
using Garvaren.Library;
using UnityEngine.Events;
using Dogs.Item;
using System.Collections.Generic;
using Garvaren.Core;
using System.Diagnostics;
using Garvaren.UI;
using Garvaren.Interact;
using static Dogs.Character.DogBrain;

namespace Dogs.Character
{
    /// <summary>
    /// ユーザー入力から 「Character」 を操作するクラス
    /// </summary>
    /// <see cref="CharacterBrain"/>
    /// <see cref="CharacterBehavior"/>
    [RequireComponent(typeof(NavMeshAgent))]
    [DefaultExecutionOrder(-1)]
    public class UserInput : MonoBehaviour
    {
        /// <summary>
        /// These axis names are looked up on the Rewired player, so they must match actions defined
        /// for it.
        /// </summary>
        private const string INPUT_HUMAN_MOVE_HORIZONTAL = "Move Horizontal";
        private const string INPUT_HUMAN_MOVE_VERTICAL = "Move Vertical";
        private const string INPUT_CAMERA_HORIZONTAL = "Camera Horizontal";
        private const string INPUT_CAMERA_VERTICAL = "Camera Vertical";
        
        /// <summary> ルーム加算による入力安定フレーム </summary>
        private const int INPUT_SAFE_FRAMES = 3;

        // アクション検出
        private ActionDetector m_actionDetector;
        // 総合制御
        private DogBrain m_brain;
        // キャラ制御
        private DogBehavior m_behavior;
        // ナビゲーター
        private NavMeshAgent m_agent;

        /// <summary>
        /// Counts frames in which control is allowed. Control only starts once this reaches
        /// INPUT_SAFE_FRAMES: with 3, the first two such frames return early and the third
        /// proceeds. Nothing here resets it.
        /// </summary>
        private int m_safeFrames;

        private float m_time = 0f;
        /// <summary>
        /// Slot recorded for the fire button held last frame. While it is set, only the button
        /// recorded for that slot can fire. Any frame in which that button is not held clears it,
        /// so a different button can fire from the next frame on.
        /// </summary>
        private CharacterEntity.EquipSlot? m_lastWeaponAction = null;
        // 歩行音再生制御
        private float m_stepSoundWait;
        /// <summary>
        /// Seconds the decide or keyboard interact button has been held, capped at 1. Passing 0.5
        /// collects all dropped items and resets it.
        /// </summary>
        private float m_allItemGetWait = 0f;
        /// <summary>
        /// プレイヤーのコントローラの番号
        /// (0が１P、1が２P）
        /// </summary>
        public int playerControllerId;


        /// <summary>
        /// The action detector is created before the wait, so it exists by the time input is read.
        /// </summary>
        private IEnumerator Start()
        {
            m_actionDetector = ActionDetector.CreateActionDetector(transform);
            // Initialize処理待ち
            yield return new WaitUntil(() =>
            {
                return GameManager.IsReady();
            });
            // m_brain comes from OnEnable, which Unity runs before Start.
            GameManager.RegistrationPlayerGameObject(m_brain.gameObject);
            var obj = GameObject.FindGameObjectWithTag(Const.TAG_DUNGEON_MANAGER);
            // In dog-view mode the wait for dungeon generation and the SetDogAutoDead call are
            // both skipped.
            if(!this.GetComponent<DogBrain>().IsDogViewMode())
            {
                var dungeonManager = obj.GetComponent<DungeonManager>();
                yield return new WaitUntil(() =>
                {
                    return dungeonManager.IsGenerationCompleted();
                });
                
                DungeonManager.SetDogAutoDead();
            }
        }

        /// <summary>
        /// 生成通知
        /// </summary>
        private void OnEnable()
        {
            m_brain = GetComponent<DogBrain>();
            m_behavior = GetComponent<DogBehavior>();
            m_agent = GetComponent<NavMeshAgent>();
        }

        /// <summary>
        /// _lockOn is the lock-on state that is toggled and passed to LockOn. _lockOnTargetBuckup
        /// remembers the last target that LockOn was applied to while aiming with the camera stick.
        /// </summary>
        bool _lockOn = false;
        CharacterBrain _lockOnTargetBuckup = null;
        /// <summary>
        /// Returns early until the app and game are ready, system time is running and OnEnable has
        /// set the brain.
        /// </summary>
        private void LateUpdate()
        {
            if (!AppInitializer.IsReady)
            {
                return;
            }

            // ゲーム準備完了チェック
            if (!GameManager.IsReady())
            {
                return;
            }

            // ゲーム時間が止まっているならスキップ
            if (TimeManager.SystemTime.IsStopped)
            {
                return;
            }

            // まだ準備できていないならスキップ
            if (m_brain == null)
            {
                return;
            }
            // The Rewired player is chosen by playerControllerId, and every button and axis read
            // below goes through it.
            var pl = Rewired.ReInput.players.GetPlayer(playerControllerId);

            // In dog-view mode with a menu or dialog open, the dog gets a zero move so its walk
            // animation stops, and the rest of the frame is skipped.
            if (m_brain.IsDogViewMode() && Singleton<MenuManager>.Instance.IsActiveMenuOpen()
                || m_brain.IsDogViewMode() && Singleton<MenuManager>.Instance.IsDialogOpen())
            {
                var t_camera = Camera.main.transform;
                var t_forward = Vector3.ProjectOnPlane(t_camera.forward, new Vector3(0, 1, 0)).normalized;
                var t_dir = 0 * t_forward + 0 * t_camera.right;
                m_behavior.Move(t_dir);
                return;
            }

            // While the debug camera has control, the dog takes no input.
            if (Singleton<DebugCameraManager>.Instance != null)
            {
                if (Singleton<DebugCameraManager>.Instance.IsDebugCameraControl())
                {
                    return;
                }
            }

            m_brain.SetControlId(playerControllerId);

            // Control needs in-game time running, no user-control lock, a living active PC and an
            // entity that is not frozen. Otherwise the else branch at the end sends a zero move.
            if (!TimeManager.InGameTime.IsStopped && !GameManager.IsUserControlLocked && !GameManager.GetActivePc().IsDead() && !m_brain.GetEntity().IsFreezing())
            {
                // 不安定フレーム領域
                if (++m_safeFrames < INPUT_SAFE_FRAMES)
                {
                    return;
                }

                var horizon = pl.GetAxis(INPUT_HUMAN_MOVE_HORIZONTAL);
                var vertical = pl.GetAxis(INPUT_HUMAN_MOVE_VERTICAL);

                // Lock-on is handled only outside dog-view mode and for controllers other than 1.
                if (!m_brain.IsDogViewMode() && playerControllerId != 1)
                {
                    m_brain.EnableAutoLockOn();

                    // Releasing LockOn toggles _lockOn and plays a matching sound. Having no
                    // target clears it on the next check.
                    if (pl.GetButtonUp("LockOn"))
                    {
                        if (!_lockOn)
                        {
                            Singleton<SoundManager>.Instance.PlaySe("TARGET_ON", SoundManager.SeType.COMMON);
                            _lockOn = true;
                        }
                        else
                        {
                            Singleton<SoundManager>.Instance.PlaySe("TARGET_OUT", SoundManager.SeType.COMMON);
                            _lockOn = false;
                        }
                    }

                    if (m_brain.GetTarget() == null)
                    {
                        _lockOn = false;
                    }

                    // Both camera axes are inverted before aiming.
                    var lockOnHorizon = pl.GetAxis(INPUT_CAMERA_HORIZONTAL) * -1f;
                    var lockOnVertical = pl.GetAxis(INPUT_CAMERA_VERTICAL) * -1f;

                    if (lockOnHorizon != 0f || lockOnVertical != 0f)
                    {
                        m_brain.LockOnAim(lockOnHorizon, lockOnVertical);

                        if (m_brain.GetTarget() != null)
                        {
                            _lockOn = true;

                            // The target is confirmed with LockOn only when both axes are within
                            // ±0.7 and the target differs from the last one confirmed. For
                            // example, a flick to 0.9 only aims, and the lock is applied as the
                            // stick eases back under 0.7 on a new target.
                            if (!(lockOnHorizon <= 1f && lockOnHorizon > 0.7f || lockOnHorizon >= -1f && lockOnHorizon < -0.7f ||
                                lockOnVertical <= 1f && lockOnVertical > 0.7f || lockOnVertical >= -1f && lockOnVertical < -0.7f)
                                && (_lockOnTargetBuckup == null || _lockOnTargetBuckup != m_brain.GetTarget()))
                            {
                                _lockOnTargetBuckup = m_brain.GetTarget();

                                m_brain.LockOn(_lockOn);
                            }
                        }
                    }
                    else
                    {
                        // With the camera stick centered, the current toggle state is applied
                        // every frame.
                        m_brain.LockOn(_lockOn);
                    }
                }

                if (!m_brain.IsDodging())
                {
                    var camera = Camera.main.transform;
                    var forward = Vector3.ProjectOnPlane(camera.forward, new Vector3(0, 1, 0)).normalized;
                    var dir = vertical * forward + horizon * camera.right;

                    // In multiplayer, each controller is tied to the other player. Controller 0
                    // checks player 1, and any other controller checks player 0.
                    if (GameManager.IsMultiPlayerGameObject())
                    {
                        var pcId = 0;
                        if (this.playerControllerId == 0) pcId = 1;
                        var maxDistance = 17f;

                        var t_player = GameManager.GetPlayerGameObject(pcId);

                        if (t_player != null)
                        {
                            var playerPos = t_player.transform.position;
                            var distance = Vector3.Distance(playerPos, this.transform.position + dir);

                            // The distance is measured to this position plus dir, so input
                            // pointing away counts before the move. For controller 1, being more
                            // than 18.1 from player 0 (17 + 1.1) warps the agent to the NavMesh
                            // point nearest player 0 within 5. For example, 19 warps and 17.5 does
                            // not.
                            if (distance > (maxDistance + 1.1f) && this.playerControllerId == 1)
                            {
                                UnityEngine.Debug.Log("2Pエネミー押し込み対策:" + distance);
                                var agent = this.gameObject.GetComponent<NavMeshAgent>();
                                if (agent != null)
                                {
                                    NavMeshHit hit;
                                    NavMesh.SamplePosition(GameManager.GetPlayerGameObject(0).transform.position, out hit, 5.0f, agent.areaMask);
                                    agent.Warp(hit.position);
                                }
                            }

                            // Past 17, the rest of this frame is skipped, including firing,
                            // interaction and item use.
                            if (distance > maxDistance)
                            {
                                return;
                            }
                        }
                    }

                    // A dodge first snaps to face the stick direction if it is longer than 0.2;
                    // 360 degrees lets RotateTowards reach any heading at once. The brain receives
                    // the flattened forward only if the behavior accepted the dodge.
                    if (pl.GetButtonDown("Dodge") && m_brain.CanDodge() && !m_brain.IsDogViewMode())
                    {
                        if (dir.magnitude > .2f)
                        {
                            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), 360);
                        }
                        
                        if (m_behavior.Dodge())
                        {
                            m_brain.Dodge(Vector3.ProjectOnPlane(transform.forward, Vector3.up));
                            DungeonManager.AddFloorDodge();
                            Singleton<SoundManager>.Instance.PlaySe("DODGE", SoundManager.SeType.COMMON);
                        }
                    }
                    else
                    {
                        // 方向転換アニメーション準備
                        m_behavior.Move(dir);

                        // キャラの移動
                        if (!m_brain.IsDogViewMode())m_agent.Move(dir * m_agent.speed * TimeManager.InGameTime.DeltaTime);

                        // 方向転換
                        if (dir.sqrMagnitude > 0)
                        {
                            // Turning still happens in dog-view mode even though the agent is not
                            // moved there.
                            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), m_agent.angularSpeed * TimeManager.InGameTime.DeltaTime);
                        }
                    }
                }
                else
                {
                    // While dodging, the brain supplies the movement vector and the stick does not
                    // steer.
                    var move = m_brain.Dodging();
                    if (!m_brain.IsDogViewMode())
                    {
                        m_agent.Move(move * m_agent.speed * TimeManager.InGameTime.DeltaTime);
                    }
                }

                // For controllers other than 1, pressing decide or holding the keyboard interact
                // key acts on the detected target. Otherwise the detector only refreshes its
                // interactable check.
                if(playerControllerId != 1)
                {
                    if(pl.GetButtonDown(GameManager.GetControllerButtonDecide())||
                       pl.GetButton("Interact KeyBoard"))
                    {
                        if (!m_behavior.IsDead())
                        {
                            m_actionDetector?.Action();
                        }
                    }
                    else
                    {
                        if (m_actionDetector != null)
                        {
                            // 特殊アイテム項目の調査
                            m_actionDetector.IsInteractable();
                        }
                    }
                }

                if (playerControllerId != 1)
                {
                    // Holding decide or the keyboard interact key adds up unscaled time. Once it
                    // passes 0.5 seconds, the dog collects every OTHER-type item bag and every
                    // money drop, spawns a collect effect for 1 second and restarts the timer. A
                    // continuous hold therefore collects about every half second. Releasing the
                    // button resets the timer.
                    if (pl.GetButton(GameManager.GetControllerButtonDecide()) ||
                        pl.GetButton("Interact KeyBoard"))
                    {
                        if (m_allItemGetWait > 0.5f)
                        {
                            List<GameObject> ret = DungeonManager.GetAllDropItem();

                            AssetUtils.LoadAsset<GameObject>("FX_Condition_ItemCollect00", (loadObject) =>
                            {
                                var pos = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y + 0.5f, this.gameObject.transform.position.z);
                                var effect = Object.Instantiate(loadObject, this.gameObject.transform.position, Quaternion.identity,this.gameObject.transform);
                                effect.name = "ItemGetEffect";
                                Object.Destroy(effect, 1f);
                            }, false);


                            foreach (GameObject obj in ret)
                            {
                                // Listed entries may have been destroyed, hence the null skip.
                                // Drop kinds are told apart by their object names.
                                if (obj == null) continue;

                                if(obj.name.Contains("DropItemBag"))
                                {
                                    var item = obj.GetComponent<DropItem>();
                                    if (item.GetItemEntity().ItemType == Master.ItemType.OTHER)
                                    {
                                        item.OnPickUp();
                                    }
                                }
                                else if(obj.name.Contains("DropItemMoney"))
                                {
                                    obj.GetComponent<DropItemMoney>().GetItem();
                                }
                            }

                            m_allItemGetWait = 0f;
                        }
                        else
                        {
                            m_allItemGetWait += Time.unscaledDeltaTime;
                            if (m_allItemGetWait > 1.0f) m_allItemGetWait = 1.0f;
                        }
                    }
                    else
                    {
                        m_allItemGetWait = 0f;
                    }
                }


                // canUseItem starts true and is cleared when the dungeon forbids weapons, while
                // rushing, or for any controller other than 0.
                bool canUseItem = true;

                if(!DungeonManager.IsCanUseWeapon())
                {
                    canUseItem = false;
                }

                if (m_brain.IsRushing())
                {
                    canUseItem = false;
                    // While rushing, each flagged slot fires with the second argument true, in
                    // index order center, left, right, regardless of buttons.
                    var rushing = m_brain.GetRushing();
                    //// 連射中
                    if (rushing[0])
                    {
                        m_brain.Fire(CharacterEntity.EquipSlot.WEAPON_CENTER, true);
                    }
                    if (rushing[1])
                    {
                        m_brain.Fire(CharacterEntity.EquipSlot.WEAPON_LEFT, true);
                    }
                    if (rushing[2])
                    {
                        m_brain.Fire(CharacterEntity.EquipSlot.WEAPON_RIGHT, true);
                    }
                }

                if(playerControllerId != 0)
                {
                    canUseItem = false;
                }

                if (canUseItem && !m_brain.IsDogViewMode())
                {
                    // 武器発火
                    if ((pl.GetButton("Fire Right") || pl.GetButton("Fire Right KeyBoard"))
                        && (!m_lastWeaponAction.HasValue || m_lastWeaponAction.Value == CharacterEntity.EquipSlot.WEAPON_RIGHT))
                    {
                        m_brain.Fire(CharacterEntity.EquipSlot.WEAPON_CENTER);
                        m_lastWeaponAction = CharacterEntity.EquipSlot.WEAPON_RIGHT;
                    }
                    else if ((pl.GetButton("Fire Left") || pl.GetButton("Fire Left KeyBoard"))
                        && (!m_lastWeaponAction.HasValue || m_lastWeaponAction.Value == CharacterEntity.EquipSlot.WEAPON_LEFT))
                    {
                        m_brain.Fire(CharacterEntity.EquipSlot.WEAPON_LEFT);
                        m_lastWeaponAction = CharacterEntity.EquipSlot.WEAPON_LEFT;
                    }
                    else if ((pl.GetButton(GameManager.GetControllerButtonCancel()) || pl.GetButton("Fire Center KeyBoard"))
                        && (!m_lastWeaponAction.HasValue || m_lastWeaponAction.Value == CharacterEntity.EquipSlot.WEAPON_CENTER))
                    {
                        m_brain.Fire(CharacterEntity.EquipSlot.WEAPON_RIGHT);
                        m_lastWeaponAction = CharacterEntity.EquipSlot.WEAPON_CENTER;
                    }
                    else if (pl.GetButton("Collar Action")
                        && (!m_lastWeaponAction.HasValue || m_lastWeaponAction.Value == CharacterEntity.EquipSlot.COLLAR))
                    {
                        m_brain.Fire(CharacterEntity.EquipSlot.COLLAR);
                        m_lastWeaponAction = CharacterEntity.EquipSlot.COLLAR;
                    }
                    else
                    {
                        m_lastWeaponAction = null;
                    }
                }
                // Only controller 0 updates the lock-on HUD. A target sets the marker with the
                // manual lock-on flag and, for enemies, creates an enemy HUD with the boss flag.
                // No target clears the marker.
                if (playerControllerId == 0 && Singleton<Garvaren.UI.MenuManager>.Instance != null)
                {
                    var lockTarget = m_brain.GetTarget();

                    if (lockTarget != null)
                    {
                        Singleton<MenuManager>.Instance.SetLockOnTarget(lockTarget.gameObject, m_brain.IsManualLockOn());
                        var enemy = lockTarget as EnemyBrain;

                        if (enemy != null)
                        {
                            Singleton<MenuManager>.Instance.CreateEnemyHud(lockTarget.GetEntity(), lockTarget.gameObject, enemy.IsBoss());
                        }
                    }
                    else
                    {
                        Singleton<MenuManager>.Instance.UnLockOnTarget();
                    }
                }

                // 罠系
                if(playerControllerId != 0)
                {
                    // アイテム
                    if (pl.GetButtonUp("Fire Right"))
                    {
                        // Controllers other than 0 act on button release: Fire Right generates an
                        // item, Fire Left a trap, and Reload kills their trap. At most one of
                        // these runs per frame, in that order.
                        m_brain.SubPlayerItemGenerate(false);
                    }
                    // アイテム　廃棄
                    else if (pl.GetButtonUp("Fire Left"))
                    {
                        m_brain.SubPlayerTrapGenerate(false);
                    }
                    // 罠自殺
                    else if (pl.GetButtonUp("Reload"))
                    {
                        m_brain.SubplayerTrapKill();
                    }
                }
                else
                {
                    // Controller 0 toggles the minimap or reloads, and MiniMapZoom wins if both
                    // are pressed in the same frame.
                    if (pl.GetButtonDown("MiniMapZoom"))
                    {
                        DungeonManager.ChangeMiniMapVisible();
                    }
                    // 全武器リロード
                    else if (pl.GetButtonDown("Reload"))
                    {
                        var normalWeapon = new List<ItemEntity>();
                        normalWeapon.Add(m_brain.GetEntity().GetEquipment(CharacterEntity.EquipSlot.WEAPON_LEFT, true));
                        normalWeapon.Add(m_brain.GetEntity().GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER, true));
                        normalWeapon.Add(m_brain.GetEntity().GetEquipment(CharacterEntity.EquipSlot.WEAPON_RIGHT, true));
                        foreach (var weapon in normalWeapon)
                        {
                            if (weapon != null)
                            {
                                // Only weapons that are not already full are emptied and then
                                // force-reloaded.
                                if(!weapon.IsFullBullet())
                                {
                                    weapon.SetForceBulletEmpty();
                                    weapon.ForceReload(true);
                                }
                            }
                        }
                    }
                }

                if (!m_brain.IsDogViewMode())
                {
                    // The up slot wins over the down slot. An empty id means no press or no item
                    // in that slot.
                    string itemId = "";
                    // 消費アイテムを投げる
                    if (pl.GetButtonDown("DisposableItemUse00"))
                    {
                        itemId = m_brain.GetEntity().GetEquipDisposableItemId(CharacterEntity.DisposableItemSlot.UP);
                    }
                    else if (pl.GetButtonDown("DisposableItemUse01"))
                    {
                        itemId = m_brain.GetEntity().GetEquipDisposableItemId(CharacterEntity.DisposableItemSlot.DOWN);
                    }

                    if (!string.IsNullOrEmpty(itemId))
                    {
                        // Items with id DOID_EXTEND_ITEM_013 are never used through this path.
                        if (itemId != "DOID_EXTEND_ITEM_013")
                        {
                            // The item is used only with at least one in stock and CheckHealItem
                            // true. After use, if CheckHealItem has turned false and the item's
                            // effect id contains HP_HEAL, a roar voice plays.
                            if (Singleton<InventoryManager>.Instance.GetStackInventoryCount(itemId) >= 1 &&
                           Singleton<InventoryManager>.Instance.CheckHealItem(itemId))
                            {
                                var item = Singleton<InventoryManager>.Instance.GetStackInventoryItem(itemId);
                                m_brain.UseDisposableItem(item, UseDisposableItemCallback);


                                Singleton<SoundManager>.Instance.PlaySe("USE_ITEM_HEAL", SoundManager.SeType.COMMON);

                                if (!Singleton<InventoryManager>.Instance.CheckHealItem(itemId) && item.GetMmItem().ItemEffectId.Contains("HP_HEAL"))
                                {
                                    Singleton<SoundManager>.Instance.PlayVoice("VOICE_SMALL_ROAR");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without control the dog gets a zero move so its walk animation stops.
                m_behavior.Move(Vector3.zero);
            }
        }

        private void UseDisposableItemCallback()
        {

        }
        /// <summary>
        /// 歩行音
        /// </summary>
        /// <param name="horizon"></param>
        /// <param name="vertical"></param>
        private void PlayWalkStepSe(float horizon, float vertical)
        {
            // Counts down in unscaled time. When the wait runs out and the dog is not dodging,
            // either axis beyond ±0.01 plays a step sound and restarts a 2-second wait. For
            // example, holding the stick plays a step every 2 seconds.
            m_stepSoundWait -= Time.unscaledDeltaTime;
            if (m_stepSoundWait < 0.0f)
            {
                m_stepSoundWait = 0f;

                if (!m_brain.IsDodging())
                {
                    if (horizon > 0.01f || horizon < -0.01f)
                    {
                        // 歩行音を鳴らす
                        m_stepSoundWait = 2.0f;
                        Singleton<SoundManager>.Instance.PlaySe("DOG_STEP", SoundManager.SeType.COMMON);
                    }
                    else if (vertical > 0.01f || vertical < -0.01f)
                    {
                        // 歩行音を鳴らす
                        m_stepSoundWait = 2.0f;
                        Singleton<SoundManager>.Instance.PlaySe("DOG_STEP", SoundManager.SeType.COMMON);
                    }
                }
            }
        }

        /// <summary>
        /// デバック時のみ動作
        /// </summary>
        [Conditional("DEBUG")]
        private void Debug()
        {
        }
    }
}
