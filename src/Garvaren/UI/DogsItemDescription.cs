/*
 * Shows an item's details inside a menu sequence by routing each item to one of four type-specific
 * panels (disposable, weapon, collar, protector), keyed by the item type's integer value.
 * ChangeDescriptionType makes the panel for the requested type visible and hides the one shown
 * before it. It builds the panel table lazily on first use, so the public setters work even before
 * the menu initializes. The menu lifecycle overrides advance MenuManager's sequence; MenuIn and
 * MenuOut first wait for their animator trigger to finish.
 */
using UnityEngine;
using Dogs.Item;
using Garvaren.Core;
using System.Collections.Generic;
using Dogs.Master;

namespace Garvaren.UI
{
    public class DogsItemDescription : MenuSequenceBase
    {
        #region Serialize Fields
        /// <summary>
        /// 武器用詳解
        /// </summary>
        [SerializeField, Header("武器詳細")]
        WeaponDesctiption _weaponDesctiption = null;

        /// <summary>
        /// 防具用詳解
        /// </summary>
        [SerializeField, Header("防具詳細")]
        ArmorDescription _armorDescription = null;

        /// <summary>
        /// 首輪用詳解
        /// </summary>
        [SerializeField, Header("首輪詳細")]
        CollarDescription _collarDescription = null;

        /// <summary>
        /// 消費品用詳解
        /// </summary>
        [SerializeField, Header("消費アイテム詳細")]
        DisposableItemDescription _disposableItemDescription = null;

        [SerializeField, Header("メニューイン・アウトアニメーション")]
        Animator _animator = null;
        /// <summary>
        /// ステータス
        /// </summary>
        [SerializeField, Header("表示ステータス")]
        ItemDescriptionUnit[] _statusList = null;
        #endregion

        #region Priivate Fields
        /// <summary>
        /// Panel whose BG is currently active; null until the first type switch, so there is
        /// nothing to hide the first time.
        /// </summary>
        EquipItemDescriptionBase previousDescription = null;

        /// <summary>
        /// Starts at -1 cast to ItemType, so the first ChangeDescriptionType call counts as a type
        /// change for any registered type whose value is not -1.
        /// </summary>
        ItemType previousItemType = (ItemType)(-1);

        /// <summary>
        /// Null until CheckInitialized fills it; the keys are ItemType values cast to int.
        /// </summary>
        Dictionary<int, EquipItemDescriptionBase> _descriptions;
        #endregion

        bool _initialized = false;

        #region Public Methods

        /// <summary>
        /// アイテム情報を表示
        /// </summary>
        /// <param name="item">Item.</param>
        public void SetItemDescription(ItemEntity item, bool descriptionVisible = true)
        {
            // A null item has no type to read, so it falls back to the disposable panel, which
            // receives the null item itself.
            if (item == null)
            {
                ChangeDescriptionType(Dogs.Master.ItemType.DISPOSABLE);
                _disposableItemDescription.SetItemDescription(item);
            }
            else
                SetItemDescription(item, item.ItemType, descriptionVisible);
        }

        /// <summary>
        /// Also passes the item it is compared against to the panel's two-item overload.
        /// </summary>
        public void SetItemDescription(ItemEntity item, ItemEntity previousItem, bool descriptionVisible = true)
        {
            if (item == null)
            {
                ChangeDescriptionType(Dogs.Master.ItemType.DISPOSABLE);
                _disposableItemDescription.SetItemDescription(item);
            }
            else
                SetItemDescription(item, previousItem, item.ItemType, descriptionVisible);
        }

        /// <summary>
        /// The explicit type overrides the item's own type; if that type has no panel, nothing is
        /// shown or changed.
        /// </summary>
        public void SetItemDescription(ItemEntity item, ItemEntity previousItem, ItemType type, bool descriptionVisible = true)
        {
            if (ChangeDescriptionType(type))
            {
                _descriptions[(int)type].SetItemDescription(item, previousItem, descriptionVisible);
            }
        }

        public void SetItemDescription(ItemEntity item, ItemType type, bool descriptionVisible = true)
        {
            if (ChangeDescriptionType(type))
            {
                _descriptions[(int)type].SetItemDescription(item, descriptionVisible);
            }
        }

        /// <summary>
        /// Same flow as the ItemEntity overloads, but for a master-data record.
        /// </summary>
        public void SetItemDescription(Dogs.Master.MmItem.Param param, bool descriptionVisible = true)
        {
            if (param == null)
            {
                ChangeDescriptionType(Dogs.Master.ItemType.DISPOSABLE);
                _disposableItemDescription.SetItemDescription(param);
            }
            else
                SetItemDescription(param, param.ItemType,descriptionVisible);
        }

        public void SetItemDescription(MmItem.Param param, ItemType type, bool descriptionVisible = true)
        {
            if (ChangeDescriptionType(type))
            {
                _descriptions[(int)type].SetItemDescription(param, descriptionVisible);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// アイテム情報タイプを切り替え
        /// </summary>
        /// <returns><c>true</c>, if description type was changed, <c>false</c> otherwise.</returns>
        /// <param name="type">Type.</param>
        bool ChangeDescriptionType(ItemType type)
        {
            // The dictionary is needed here, and a setter may run before MenuInitualize has built
            // it.
            CheckInitialized();
            //もし現在のタイプに設定されていないなら
            if (!_descriptions.ContainsKey((int)type))
                return false;
            // Swapping only runs when the type differs; showing several items of the same type
            // keeps the panel and leaves the status texts uncleared.
            if (type != previousItemType)
            {
                foreach (var status in _statusList)
                    status.ClearTexts();
                
                // For example, going from WEAPON to COLLAR turns off the weapon BG, turns on the
                // collar BG, and calls the collar panel's SetElements.
                foreach (var state in _descriptions)
                {
                    if (state.Key == (int)type)
                    {
                        if (previousDescription != null)
                            previousDescription.BG.SetActive(false);
                        
                        state.Value.BG.SetActive(true);
                        state.Value.SetElements();
                        previousDescription = state.Value;
                    }
                }
                previousItemType = type;
            }
            return true;
        }

        void CheckInitialized()
        {
            if (_initialized) return;

            // The collection initializer calls Add, so two ItemType members with the same value
            // would throw an ArgumentException here.
            _descriptions = new Dictionary<int, EquipItemDescriptionBase>
            {
                { (int)ItemType.DISPOSABLE,_disposableItemDescription},
                { (int)ItemType.WEAPON,_weaponDesctiption},
                { (int)ItemType.COLLAR,_collarDescription},
                { (int)ItemType.PROTECTOR,_armorDescription}
            };
            // Each panel's Initialize runs once, guarded by _initialized.
            foreach(var description in _descriptions)
            {
                description.Value.Initialize();
            }
            _initialized = true;
        }

        #endregion

        #region Menu

        public override void MenuInitualize()
        {
            CheckInitialized();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
        }

        /// <summary>
        /// Advances the sequence before filling the panel; startup data that is not an ItemEntity
        /// becomes null through "as" and shows the disposable panel.
        /// </summary>
        public override void MenuStart()
        {
            MenuManager.Instance.MenuSequenceNext(this);
            var item = _startUpData as ItemEntity;
            SetItemDescription(item);
        }

        //パーツ出現アニメーション遷移
        public override void MenuIn()
        {
            _animator.SetTrigger("MenuIn");
            // The sequence moves on only after WaitAnimation invokes the callback, so the next
            // step waits for the in animation.
            StartCoroutine(WaitAnimation(_animator, () => { MenuManager.Instance.MenuSequenceNext(this); }));
        }

        public override void MenuUpdate()
        {
        }

        /// <summary>
        /// Cancel closes the menu, which runs the out steps below.
        /// </summary>
        public void OnCancel()
        {
            MenuClose();
        }

        public override void MenuEnd()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            _animator.SetTrigger("MenuOut");
            // Same waiting as MenuIn, so closing does not go on before the out animation
            // completes.
            StartCoroutine(WaitAnimation(_animator, () => { MenuManager.Instance.MenuSequenceNext(this); }));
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
