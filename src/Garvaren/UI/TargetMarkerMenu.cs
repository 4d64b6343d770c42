/*
 * Positions an on-screen lock-on marker over a target object, shows or hides it, and applies a
 * marker type to the parent canvas alpha and an animator flag, all inside the menu sequence
 * lifecycle. LockonTarget and UnlockTarget set the target, while ChangeType only records the
 * requested type. Each MenuFixedUpdate then projects the target to the screen, applies the
 * recorded type and spins the lock-on circle. isSerializeError is computed in MenuInitualize and
 * guards most later calls. Each lifecycle step ends by calling MenuSequenceNext, which hands
 * control back to the menu manager.
 */
using Garvaren.Core;
using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
    /// ターゲットマーカーのメニュー
    /// </summary>
    public class TargetMarkerMenu : MenuSequenceBase
    {
        //=====Serialize
        [SerializeField, Header("ターゲットマーカー親")]
        private GameObject _targetMarker;

        /// <summary>
        /// Its alpha follows the applied marker type and is zeroed while the main menu is open;
        /// MainMenuClose restores it unless the last applied type was NONE.
        /// </summary>
        [SerializeField, Header("親メニューのキャンバスグループ")]
        private CanvasGroup _canvasMenuRoot;

        [SerializeField]
        private Animator _animator;

        /// <summary>
        /// Degrees per second; it is scaled by Time.deltaTime in MenuFixedUpdate. With a 0.02 s
        /// fixed step, the default 60 gives 1.2 degrees per step.
        /// </summary>
        [SerializeField, Header("ロックオンサークルの回転速度(秒間)")]
        private float _rotatingVelocity = 60f;

        [SerializeField, Header("ロックオンサークル")]
        private GameObject _circleObj;

        //===============
        /// <summary>
        /// マーカーの種類
        /// </summary>
        public enum MarkerType
        {
            NONE,//非表示
            AUTO,//自動ロックオン
            MANUAL//手動のロックオン
        }

        //=============
        /// <summary>
        /// マーカーの補正値
        /// </summary>
        private readonly float TargetPositionCorrectionY = 1.0f;

        /// <summary>
        /// Taken from _targetMarker in MenuInitualize; SetVisible toggles its alpha together with
        /// the marker's active state.
        /// </summary>
        private CanvasGroup _canvasMarkerRoot = null;
        private GameObject _targetObj = null;

        /// <summary>
        /// Requested type written by ChangeType; it takes effect only when UpdateMakerType runs on
        /// the next fixed update.
        /// </summary>
        private MarkerType _markerType;
        /// <summary>
        /// Type last applied by UpdateMakerType; MainMenuClose reads it to decide whether to show
        /// the parent group again.
        /// </summary>
        private MarkerType _currentMarkerType;

        /// <summary>
        /// Stays false until MenuInitualize runs SerializeCheck; once true, the guarded methods
        /// return without touching any reference.
        /// </summary>
        private bool isSerializeError;

        /// <summary>
        /// ロックオン
        /// </summary>
        public void LockonTarget(GameObject target)
        {
            if (isSerializeError) return;
            // Re-locking the same object returns early, so the marker is not repositioned or
            // re-shown.
            if (_targetObj == target) return;
            _targetObj = target;
            // The marker is moved over the new target before it is made visible, so it does not
            // show at its old position first.
            UpdateTargetMarker();
            SetVisible(true);
        }

        /// <summary>
        /// ロックオンを解除
        /// </summary>
        public void UnlockTarget()
        {
            if (isSerializeError) return;
            // Already unlocked, so the marker's visibility is left as it is.
            if (_targetObj == null) return;
            _targetObj = null;
            SetVisible(false);
        }

        /// <summary>
        /// 表示非表示
        /// </summary>
        /// <param name="visible">true=表示する、false=非表示</param>
        private void SetVisible(bool visible)
        {
            if (isSerializeError) return;
            if (visible)
            {
                _canvasMarkerRoot.alpha = 1;
                _targetMarker.SetActive(true);
            }
            else
            {
                _canvasMarkerRoot.alpha = 0;
                _targetMarker.SetActive(false);
            }
        }

        /// <summary>
        /// ターゲットマーカーのアップデート
        /// </summary>
        private void UpdateTargetMarker()
        {
            // Unity's implicit bool check is false for both null and destroyed objects, so a
            // destroyed target also hides the marker.
            if (_targetObj)
            {
                var position = _targetObj.transform.position;
                // Raises the anchor point 1 world unit above the target's pivot, e.g. a target at
                // y=0 is marked at y=1.
                position.y += TargetPositionCorrectionY;

                // Projects the raised world point through Camera.main to a screen-space pixel
                // point, which becomes the marker's position.
                var toPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, position);

                _targetMarker.transform.position = toPosition;
            }
            else
            {
                SetVisible(false);
            }
        }

        /// <summary>
        /// マーカータイプを変更
        /// </summary>
        /// <param name="type">マーカータイプ</param>
        public void ChangeType(MarkerType type)
        {
            // Only records the type; the canvas alpha and animator change on the next
            // MenuFixedUpdate.
            if (isSerializeError) return;
            switch (type)
            {
                case MarkerType.NONE:
                    _markerType = MarkerType.NONE;
                    break;

                case MarkerType.AUTO:
                    _markerType = MarkerType.AUTO;
                    break;

                case MarkerType.MANUAL:
                    _markerType = MarkerType.MANUAL;
                    break;
            }
        }

        /// <summary>
        /// マーカーの表示更新
        /// </summary>
        private void UpdateMakerType()
        {
            // NONE hides the parent group and clears Activated; AUTO shows it and clears
            // Activated; MANUAL shows it and sets Activated only when a target exists, otherwise
            // leaving the flag unchanged.
            switch (_markerType)
            {
                case MarkerType.NONE:
                    _canvasMenuRoot.alpha = 0;
                    PlayAnimation(false);
                    break;

                case MarkerType.AUTO:
                    _canvasMenuRoot.alpha = 1;
                    PlayAnimation(false);
                    break;

                case MarkerType.MANUAL:
                    _canvasMenuRoot.alpha = 1;
                    if (_targetObj)
                    {
                        PlayAnimation(true);
                    }
                    break;
            }
            _currentMarkerType = _markerType;
        }

        private void PlayAnimation(bool activate)
        {
            // The parameter is written only when its value differs, so repeated calls each fixed
            // step do not re-set it.
            if (activate != _animator.GetBool("Activated")) _animator.SetBool("Activated", activate);
        }

        public override void MenuInitualize()
        {
            //CanvasGroupの取得
            if (_canvasMarkerRoot == null)
            {
                // Fetched only once; later calls keep the cached group.
                _canvasMarkerRoot = _targetMarker.GetComponent<CanvasGroup>();
            }

            //シリアライズチェック
            isSerializeError = SerializeCheck();

            // Keeps the controller state and parameters such as Activated when the animator's
            // object is disabled.
            _animator.keepAnimatorControllerStateOnDisable = true;

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
        }

        public override void MenuStart()
        {
            // Resets to no target and type NONE. The parent group is hidden right away instead of
            // waiting for the next fixed update to apply NONE.
            if (!isSerializeError)
            {
                //ロックオン情報を無しに
                UnlockTarget();

                //マーカーを無しに
                ChangeType(MarkerType.NONE);

                _canvasMenuRoot.alpha = 0;
            }

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
        }

        public override void MenuFixedUpdate()
        {
            // Marker work runs here on the fixed step; MenuUpdate does nothing.
            if (isSerializeError) return;

            //ターゲットのアップデート
            UpdateTargetMarker();

            //ロックオン状態の更新
            UpdateMakerType();

            //ロックオンサークルの回転
            _circleObj.transform.Rotate(new Vector3(0, 0, _rotatingVelocity * Time.deltaTime));
        }

        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void Refresh()
        {
            // Refresh only drops the current lock-on; the marker type is kept.
            UnlockTarget();
        }

        public override void MainMenuOpen()
        {
            _canvasMenuRoot.alpha = 0;
        }

        public override void MainMenuClose()
        {
            // If the last applied type was NONE, the group stays hidden after the main menu
            // closes.
            if (_currentMarkerType == MarkerType.NONE) return;
            _canvasMenuRoot.alpha = 1;
        }

        /// <summary>
        /// シリアライズのエラーチェック
        /// </summary>
        /// <returns>falseだと問題なし</returns>
        private bool SerializeCheck()
        {
            // Returns true, meaning an error, as soon as any one of the four serialized references
            // is unassigned.
            if (!_targetMarker) return true;
            if (!_canvasMenuRoot) return true;
            if (!_animator) return true;
            if (!_circleObj) return true;

            return false;
        }
    }
}
