/*
 * Shows item-get notifications as a stack of plates taken from a pool. Reserve creates a plate at
 * once when fewer than maxLineNum are shown and no hide is running; otherwise it buffers the item
 * in _itemQueue. A two-state machine ticked from MenuUpdate moves the plates along. KEEP waits
 * keepTime while plates exist. HIDE then plays the front plate's hide animation, scrolls every
 * plate up by one slot over hideTime, snaps the positions, dequeues and deactivates the front
 * plate, refills from the buffer and returns to KEEP. Initialize, run from MenuInitualize, must
 * come before Reserve because it builds the state machine.
 */
using System.Collections;
using System.Collections.Generic;
using Garvaren.Core;
using TMPro;
using UnityEngine;

namespace Garvaren.UI
{
    public class ItemGetHudController : MenuSequenceBase
    {
        /// <summary>
        /// アイテム獲得枠プレートにアタッチするアイテム情報
        /// </summary>
        private class ItemPlateInfo
        {
            /// <summary>
            /// A buffered copy of what a plate will display, kept until a slot is free.
            /// </summary>
            public string itemId;
            public string itemName;
            public Dogs.Master.ItemType itemType;
            public Dogs.Master.WeaponCategoly weaponCategoly;
            public int modScore;

            public ItemPlateInfo(string itemId,string itemName, Dogs.Master.ItemType itemType, Dogs.Master.WeaponCategoly weaponCategoly, int modScore)
            {
                this.itemId = itemId;
                this.itemName = itemName;
                this.itemType = itemType;
                this.weaponCategoly = weaponCategoly;
                this.modScore = modScore;
            }
        }
        /// <summary>
        /// 枠の表示待機状態
        /// </summary>
        private class KeepState : UIInnerStateBase<ItemGetHudController>
        {
            /// <summary>
            /// Counts only time spent with at least one plate on screen.
            /// </summary>
            private float _timer;

            public KeepState(ItemGetHudController itemGetHudController) : base(itemGetHudController)
            {
                StateID = (int)ItemGetHudState.KEEP;
            }

            public override void OnStateEnter()
            {
                // Restarting at zero on every entry gives each new front plate the full keepTime
                // after a hide.
                _timer = 0f;
            }

            public override void StateUpdate()
            {
                // The timer stays frozen while nothing is shown, so the first plate reserved into
                // an empty HUD waits the full keepTime.
                if (Menu._plateQueue.Count == 0)
                {
                    return;
                }
                _timer += Time.deltaTime;
                // With keepTime 3, the hide starts on the first frame where more than 3 seconds
                // have accumulated.
                if (_timer > Menu.keepTime)
                {
                    Menu.ChangeState(ItemGetHudState.HIDE);
                }
            }


            public override void OnStateExit()
            {

            }
        }
        /// <summary>
        /// 枠が非表示になるまでの状態
        /// </summary>
        private class HideState : UIInnerStateBase<ItemGetHudController>
        {
            private float _timer;
            /// <summary>
            /// A snapshot of the shown plates taken on entry. Reserve buffers new items while HIDE
            /// is active, so the queue does not grow during the scroll.
            /// </summary>
            ItemGetPlate[] _plateArray;

            private Vector2[] initialPosition;
             
            public HideState(ItemGetHudController itemGetHudController) : base(itemGetHudController)
            {
                this.StateID = (int)ItemGetHudState.HIDE;
            }

            public override void OnStateEnter()
            {
                _timer = 0f;
                // The front plate of the queue is the one that plays the hide animation.
                _plateArray = Menu._plateQueue.ToArray();
                if (Menu._plateQueue.Count != 0)
                {
                    Menu._plateQueue.Peek().Hide();
                }
            }

            public override void OnStateExit()
            {
            }

            public override void StateUpdate()
            {
                _timer += Time.deltaTime;
                if(_timer < Menu.hideTime)
                {
                    foreach(var plate in _plateArray)
                    {
                        // The per-frame step is sized so the total scroll over hideTime is one
                        // slot; for example, height 40, space 5 and hideTime 0.5 gives 45 units,
                        // or 0.75 per frame at 60 fps.
                        var delta = (Menu._plateHeight + Menu._plateSpace) * Time.deltaTime / Menu.hideTime;
                        plate.UpScroll(delta);
                    }
                }
                else
                {
                    //終了後の次の枠がいる
                    for(int i = 0;i < _plateArray.Length;i++)
                    {
                        // Snaps to exact slots after the frame-based scroll: index i goes to y =
                        // -(i-1)×slot, so the leaving plate sits one slot above the top and the
                        // next plate lands at 0.
                        _plateArray[i].transform.localPosition = new Vector2(0, (i - 1) * (Menu._plateHeight + Menu._plateSpace) * -1);
                    }
                    // KEEP only switches to HIDE while plates exist, so there is a plate here to
                    // dequeue.
                    ItemGetPlate plate = Menu._plateQueue.Dequeue();
                    if(plate != null)
                    {
                        plate.InActive();
                    }
                    // エンキューが詰まっていたら生成する
                    Menu.CheckInstantiatablePlate();
                    Menu.ChangeState(ItemGetHudState.KEEP);
                }
            }
        }

        /// <summary>
        /// 枠全体の表示状態
        /// </summary>
        private enum ItemGetHudState
        {
            KEEP,
            HIDE

        }
        [Header("表示時間(秒)")]
        public float keepTime;
        [Header("最大表示件数")]
        public int maxLineNum;
        [Header("非表示演出時間(秒)")]
        public float hideTime;
        [SerializeField,Header("表示プレハブ")] GameObject _itemGetPlatePrefab;
        [SerializeField,Header("表示場所")] RectTransform _plateRoot;
        [SerializeField] UIIconPool _platePool;
        [SerializeField] CanvasGroup mainCanvasGroup;

        UIInnerStateMachine _stateMachine;
        /// <summary>
        /// 取得アイテムキュー
        /// </summary>
        Queue<ItemPlateInfo> _itemQueue = new Queue<ItemPlateInfo>();
        /// <summary>
        /// 表示プレートキュー
        /// </summary>
        Queue<ItemGetPlate> _plateQueue = new Queue<ItemGetPlate>();
        
        /// <summary>
        /// 枠間
        /// </summary>
        float _plateSpace = 5f;
        /// <summary>
        /// Built once in Initialize and reused; ChangeState only switches between these two
        /// instances.
        /// </summary>
        ItemGetHudController.KeepState _keepState;
        ItemGetHudController.HideState _hideState;
        float _plateHeight;
        public void Initialize()
        {
            // The slot height is read from the prefab's RectTransform, not from the pooled
            // instances.
            _plateHeight = _itemGetPlatePrefab.GetComponent<RectTransform>().rect.height;
            _platePool.Initialize(maxLineNum, _plateRoot);
            _keepState = new KeepState(this);
            _hideState = new HideState(this);
            // The machine starts in KEEP, which idles until the first plate exists.
            _stateMachine = new UIInnerStateMachine(_keepState);
        }

        public void Reserve(Dogs.Item.ItemEntity item)
        {
            // Copies the displayed fields out of the entity, so later changes to the entity do not
            // affect the plate.
            Reserve(item.PublicName, item.ItemType, item.Categoly, item.GetModTotalScore(), item.ItemId);
        }

        /// <summary>
        /// アイテム情報の予約
        /// </summary>
        /// <param name="itemName">アイテムの名前</param>
        public void Reserve(string itemName, Dogs.Master.ItemType itemType, Dogs.Master.WeaponCategoly weaponCategoly = Dogs.Master.WeaponCategoly.NOT_WEAPON, int modScore = 0, string itemId = null)
        {
            //_plateQueueの数もチェックしないとAnimation中に最大数超える
            var item = new ItemPlateInfo(itemId, itemName, itemType, weaponCategoly, modScore);
            // Both conditions must hold, so a reserve made during the hide scroll is always
            // buffered even if a slot looks free.
            if(_plateQueue.Count < maxLineNum && _stateMachine.GetCurrentStateID() != (int)ItemGetHudState.HIDE)
            {
                _plateQueue.Enqueue(InstantiateItemGetPlate(item));
            }
            else
            {
                _itemQueue.Enqueue(item);
            }
        }

        /// <summary>
        /// ItemGetPlateを作る
        /// </summary>
        private ItemGetPlate InstantiateItemGetPlate(ItemPlateInfo item, bool showAnimation = true)
        {
            // Recomputes the plate height and sets up the pool if Initialize has not done so yet.
            if(_plateHeight == 0)
            {
                _plateHeight = _itemGetPlatePrefab.GetComponent<RectTransform>().rect.height;
            }
            if(!_platePool.Initialized)
            {
                _platePool.Initialize(maxLineNum, _plateRoot);
            }
            var itemGetPlate = _platePool.GetObject().GetComponent<ItemGetPlate>();
            // New plates go below the ones already queued: with two plates shown and a 45-unit
            // slot, the third is placed at y = -90.
            itemGetPlate.transform.localPosition = new Vector2(0, this._plateQueue.Count * (_plateHeight + _plateSpace) * -1);
            // プールで取った直後は非アクティブ状態のため、この行は消さないでください。
            itemGetPlate.SetItem(item.itemName, item.itemType, item.weaponCategoly, item.modScore, item.itemId);
            // Every call in this class uses the default, so each new plate plays its show trigger.
            if(showAnimation) itemGetPlate.Show();
            return itemGetPlate;
        }

        public void CheckInstantiatablePlate()
        {
            if(this._itemQueue.Count == 0)
            {
                return;
            }
            if(this._plateQueue.Count > maxLineNum)
            {
                return;
            }
            // Fills only the free slots; for example, maxLineNum 4, 3 plates shown and 5 buffered
            // creates 1 plate and leaves 4 buffered, in order.
            int diff = Mathf.Min(maxLineNum - this._plateQueue.Count, this._itemQueue.Count);
            for(int i = 0;i < diff;i++)
            {
                this._plateQueue.Enqueue(InstantiateItemGetPlate(this._itemQueue.Dequeue()));
            }
        }

        private void ChangeState(ItemGetHudState state)
        {
            // Requesting the current state returns at once without touching the state machine.
            if(this._stateMachine.GetCurrentStateID() == (int)state)
            {
                return;
            }
            switch (state)
            {
                case ItemGetHudState.KEEP:
                    this._stateMachine.ChangeState(this._keepState);
                    break;
                case ItemGetHudState.HIDE:
                    this._stateMachine.ChangeState(this._hideState);
                    break; 
            }
        }
        public override void MenuInitualize()
        {
            // Builds the state machine and pool before the sequence moves on, which Reserve and
            // MenuUpdate depend on.
            Initialize();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait() { }

        public override void MenuStart()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuIn()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            // This is the only place the states are ticked, so timers advance only while the menu
            // is in its update step.
            this._stateMachine.StateMachineUpdate();
        }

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

        public override void MainMenuOpen()
        {
            // The HUD fades out completely while the main menu is open and comes back at full
            // alpha when it closes.
            mainCanvasGroup.alpha = 0;
        }

        public override void MainMenuClose()
        {
            mainCanvasGroup.alpha = 1;
        }
    }
}
