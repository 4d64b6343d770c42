/*
 * Makes an object react to the menu cursor through its MenuCursorTarget. On focus or defocus it
 * fires the matching Animator trigger and swaps the look of each configured target, and on decide
 * or cancel it fires those triggers too. Trigger requests that reach an Animator unable to take
 * them, because the object is inactive or has no controller, are stored and replayed from
 * OnEnable. Each Target either toggles a pair of GameObjects or, when a target object is set,
 * swaps an Image sprite for a texture or a TextMeshPro font material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Core;
using TMPro;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// カーソルで選択するための汎用的なコンポーネント
    /// Animatorを置くと動かせる
    /// </summary>
    [RequireComponent(typeof(MenuCursorTarget))]
    [RequireComponent(typeof(Animator))]
    public class SelectableElement : MonoBehaviour
    {
        /// <summary>
        /// 変更対象
        /// </summary>
        [Serializable]
        class Target{
            /// <summary>
            /// 文字列かImageを入れる
            /// </summary>
            [SerializeField] private UnityEngine.Object _targetObject;
            /// <summary>
            /// 選択中
            /// </summary>
            [SerializeField] private UnityEngine.Object _focus;
            /// <summary>
            /// 選択されていない
            /// </summary>
            [SerializeField] private UnityEngine.Object _defocus;

            /// <summary>
            /// 見た目変更対象
            /// </summary>
            public UnityEngine.Object TargetObject => _targetObject;

            /// <summary>
            /// フォーカス取得
            /// </summary>
            public void ReplaceFocus()
            {
                // With no target object, the focus and defocus entries are treated as GameObjects
                // to show and hide; entries of any other type are ignored.
                if(_targetObject == null)
                {
                    if(_focus != null && _focus is GameObject)
                    {
                        ((GameObject)_focus).SetActive(true);
                    }

                    if (_defocus != null && _defocus is GameObject)
                    {
                        ((GameObject)_defocus).SetActive(false);
                    }
                }
                else
                {
                    // A texture becomes a sprite covering the whole texture with its pivot at the
                    // bottom-left corner, and SetNativeSize resizes the Image to match. Mismatched
                    // pairs, such as an Image paired with a material, leave the target unchanged.
                    if (_targetObject is UnityEngine.UI.Image && _focus is Texture2D)
                    {
                        ((UnityEngine.UI.Image)_targetObject).sprite = Sprite.Create((Texture2D)_focus, new Rect(0, 0, ((Texture2D)_focus).width, ((Texture2D)_focus).height), Vector2.zero);
                        ((UnityEngine.UI.Image)_targetObject).SetNativeSize();
                    }
                    else if(_targetObject is TextMeshProUGUI && _focus is Material)
                    {
                        ((TextMeshProUGUI)_targetObject).fontMaterial = ((Material)_focus);
                    }
                }          
            }

            /// <summary>
            /// フォーカス解除
            /// </summary>
            public void ReplaceDefocus()
            {
                // Mirrors ReplaceFocus: the defocus object is shown and the focus object hidden,
                // or the defocus asset is applied.
                if (_targetObject == null)
                {
                    if (_focus != null && _focus is GameObject)
                    {
                        ((GameObject)_focus).SetActive(false);
                    }

                    if (_defocus != null && _defocus is GameObject)
                    {
                        ((GameObject)_defocus).SetActive(true);
                    }
                }
                else
                {
                    if (_targetObject is UnityEngine.UI.Image && _defocus is Texture2D)
                    {
                        ((UnityEngine.UI.Image)_targetObject).sprite = Sprite.Create((Texture2D)_defocus, new Rect(0, 0, ((Texture2D)_defocus).width, ((Texture2D)_defocus).height), Vector2.zero);
                        ((UnityEngine.UI.Image)_targetObject).SetNativeSize();
                    }
                    else if (_targetObject is TextMeshProUGUI && _defocus is Material)
                    {
                        ((TextMeshProUGUI)_targetObject).fontMaterial = ((Material)_defocus);
                    }
                }
            }
        }

        #region PrivateMember

        /// <summary>
        /// Every entry is switched on each focus and defocus from the cursor.
        /// </summary>
        [SerializeField] private List<Target> _targetList;
        private Animator _animator;
        /// <summary>
        /// When set, Awake leaves the decide or cancel event unhooked, so no animation trigger
        /// fires for that event.
        /// </summary>
        [SerializeField] public bool _notRegisterDecideOnAwake;
        [SerializeField] public bool _notRegisterCancelOnAwake;
        /// <summary>
        /// Pending trigger requests kept while the Animator can't receive them; OnEnable replays
        /// them.
        /// </summary>
        private bool _triggerFocus;
        private bool _triggerDefocus;
        private bool _triggerDecide;
        private bool _triggerCancel;

        #endregion

        #region PrivateMethod

        private void Awake()
        {
            // The focus animation is requested first, then every target's look is swapped.
            GetComponent<MenuCursorTarget>().OnFocus.AddListener(sendor => {
                Focus();
                foreach (Target t in _targetList)
                {
                    t.ReplaceFocus();
                }
            });

            GetComponent<MenuCursorTarget>().OnDefocus.AddListener(sendor => {
                Defocus();
                foreach (Target t in _targetList)
                {
                    t.ReplaceDefocus();
                }
            });          

            // Checked only once in Awake, so changing the flags later has no effect on the
            // listeners.
            if (_notRegisterDecideOnAwake == false)
            {
                GetComponent<MenuCursorTarget>().OnDecide.AddListener(sendor => {Decide();});
            }

            if (_notRegisterCancelOnAwake == false)
            {
                GetComponent<MenuCursorTarget>().OnCancel.AddListener(sendor => {Cancel();});
            }

            // Before this line runs, _animator is null, and Trigger then does nothing, not even
            // storing the request.
            _animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            // Replays any request stored while the object was inactive; with none stored, all four
            // values are false and only the resets happen.
            Trigger(_triggerDecide, _triggerCancel, _triggerFocus, _triggerDefocus);
        }

        /// <summary>
        /// Animatorのトリガー設定
        /// </summary>
        private void Trigger(bool decide, bool cancel, bool focus, bool defocus)
        {  
            if (_animator != null)
            {               
                // Triggers are applied only when a controller is assigned and both the object and
                // the Animator are active.
                if (_animator.runtimeAnimatorController != null && gameObject.activeInHierarchy && _animator.isActiveAndEnabled)
                {                    
                    // All four triggers are reset first, so a trigger left over from an earlier
                    // request can't fire together with the new one.
                    ResetTrigger(MenuDefines.SelectableAnimationNameDecide);
                    ResetTrigger(MenuDefines.SelectableAnimationNameCancel);
                    ResetTrigger(MenuDefines.SelectableAnimationNameFocus);
                    ResetTrigger(MenuDefines.SelectableAnimationNameDefocus);

                    if (decide) { SetTrigger(MenuDefines.SelectableAnimationNameDecide); }
                    if (cancel) { SetTrigger(MenuDefines.SelectableAnimationNameCancel); }
                    if (focus)  { SetTrigger(MenuDefines.SelectableAnimationNameFocus); }
                    if (defocus) { SetTrigger(MenuDefines.SelectableAnimationNameDefocus); }

                    _triggerDecide = false;
                    _triggerCancel = false;
                    _triggerFocus = false;
                    _triggerDefocus = false;
                }
                else
                {
                    // Each stored request replaces the previous one. For example, Focus followed
                    // by Defocus while inactive leaves only the defocus trigger to replay.
                    _triggerDecide = decide;
                    _triggerCancel = cancel;
                    _triggerFocus = focus;
                    _triggerDefocus = defocus;
                }
            }
        }

        private void ResetTrigger(string name)
        {
            // Names missing from the controller are skipped instead of being passed to the
            // Animator, so a controller may define any subset of the four triggers.
            if (_animator.parameters.Any(x => x.name == name))
            {
                _animator.ResetTrigger(name);
            }
        }

        private void SetTrigger(string name) {
            if (_animator.parameters.Any(x => x.name == name))
            {
                _animator.SetTrigger(name);
            }
        }

        #endregion

        #region PublicMethod

        /// <summary>
        /// アニメーション、フォーカスのトリガー
        /// </summary>
        public void Focus()
        {
            Trigger(false, false, true, false);            
        }

        /// <summary>
        /// アニメーション、デフォーカストリガー
        /// </summary>
        public void Defocus()
        {
            Trigger(false, false, false, true);          
        }

        /// <summary>
        /// アニメーション、デシデトリガー
        /// </summary>
        public void Decide()
        {
            Trigger(true, false, false, false);
        }

        /// <summary>
        /// アニメーション、キャンセルトリガー
        /// </summary>
        public void Cancel()
        {
            Trigger(false, true, false, false);
        }

        /// <summary>
        /// フォーカスのみ見た目を変更
        /// </summary>
        public void ReplaceFocus()
        {
            // Changes only the looks and fires no animation trigger, unlike the cursor's focus
            // listener.
            foreach (Target t in _targetList)
            {
                t.ReplaceFocus();
            }
        }

        /// <summary>
        /// アニメーション変更時にデフォーカスと見た目の変更
        /// </summary>
        public void ReplaceDefocus()
        {
            // Unlike ReplaceFocus, this also fires the defocus trigger.
            Defocus();
            foreach (Target t in _targetList)
            {
                t.ReplaceDefocus();
            }
        }

        #endregion
    }
}
