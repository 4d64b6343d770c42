/*
 * Keeps a pool of 100 DamagePopup instances and feeds them queued popup requests. The Create
 * methods build a PopupFactor and enqueue it. MenuUpdate hands at most one request per frame to
 * the next pool slot in round-robin order, so with more than 100 live popups the oldest slot is
 * restarted with the new content. Requests made before MenuInitualize has finished building the
 * pool are dropped, not queued. The static CanMovingPopup flag, cleared while the main menu is
 * open, pauses the timing of every popup at once.
 */
using Dogs.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Dogs.Master;

namespace Garvaren.UI
{
    public class DamagePopupMenu : MenuSequenceBase
    {
        /// <summary>
        /// Pool size, and also the modulus for the round-robin slot index.
        /// </summary>
        readonly int MaxDisplay = 100;
        private List<DamagePopup> _damagePopups = new List<DamagePopup>();
        private Queue<PopupFactor> _reservedFactors = new Queue<PopupFactor>();

        /// <summary>
        /// Read by every DamagePopup to decide whether its timers advance; because it is static,
        /// one switch pauses all popups.
        /// </summary>
        public static bool CanMovingPopup;
        private GameObject _damagePopup;
        /// <summary>
        /// Pool slot that the next dequeued request is given to.
        /// </summary>
        private int _selectIndex;
        private CanvasGroup _canvasGroup;

        /// <summary>
        /// Plain data for one request, applied to a popup by DamagePopup.Setup.
        /// </summary>
        public class PopupFactor
        {
            public Vector3 TargetPos;
            public int Damage;
            public UiUtils.ColorType Color;
            public string SubText;
            public UiUtils.ColorType SubColor;
            public MmBuff.ProcessType ProcessType;
            public bool IsDamageReduction;
            public void SetFactor(Vector3 targetPos, int damage, UiUtils.ColorType color, string subText, UiUtils.ColorType subColor, MmBuff.ProcessType processType, bool isDamageReduction)
            {
                TargetPos = targetPos;
                Damage = damage;
                Color = color;
                SubText = subText;
                SubColor = subColor;
                ProcessType = processType;
                IsDamageReduction = isDamageReduction;
            }
        }

        public void CreateDamagePopup(Vector3 targetPos, int damage, UiUtils.ColorType color, bool isDamageReduction = false, string subText = "", UiUtils.ColorType subColor = UiUtils.ColorType.NORMAL, MmBuff.ProcessType processType = MmBuff.ProcessType.NONE)
        {
            if (!IsCompleteMakeList())
            {
                return;
            }

            // Scatters the point by up to 0.3 units on each axis so popups on the same spot do not
            // overlap exactly.
            targetPos = PositionVariance(targetPos);

            StackFactor(targetPos, damage, color, subText,subColor,processType, isDamageReduction);
        }

        public void CreateDamagePopup(GameObject targetObj, int damage, UiUtils.ColorType color, bool isDamageReduction = false, string subText = "", UiUtils.ColorType subColor = UiUtils.ColorType.NORMAL, MmBuff.ProcessType processType = MmBuff.ProcessType.NONE)
        {
            // A missing target places the popup at the world origin. Otherwise a random offset of
            // up to 0.5 is flattened onto the XZ plane, and the Vector3 overload then adds its own
            // ±0.3 scatter on every axis.
            Vector3 pos = Vector3.zero;
            if(targetObj != null)
            {
                //ランダム性を入れるため+0.5mをしてるyは出ないように制限
                //y軸はX,Z平面にランダム性をもたせるときに上に開くため,斜めに散らばってしまう
                pos = targetObj.transform.position + Vector3.ProjectOnPlane((UnityEngine.Random.insideUnitSphere * 0.5f), Vector3.up);
            }
            CreateDamagePopup(pos, damage, color, isDamageReduction, subText, subColor, processType);
        }

        public void CreateStringPopup(Vector3 targetPos, string text, UiUtils.ColorType color, bool isDamageReduction = false, MmBuff.ProcessType processType = MmBuff.ProcessType.NONE)
        {
            if (!IsCompleteMakeList())
            {
                return;
            }
            // Text popups pass -1 as damage so the main text is cleared, and the given color goes
            // to the subtext that carries the message. No position scatter is applied on this
            // path.
            StackFactor(targetPos, -1, UiUtils.ColorType.NORMAL, text, color, processType, isDamageReduction);
        }

        public void CreateStringPopup(GameObject targetObj, string text, UiUtils.ColorType color, MmBuff.ProcessType processType = MmBuff.ProcessType.NONE)
        {
            Vector3 pos = Vector3.zero;
            if (targetObj != null)
            {
                pos = targetObj.transform.position;
            }
            // This overload uses the target's exact position and always passes false for damage
            // reduction.
            CreateStringPopup(pos, text, color, false, processType);
        }

        public void ResetPopup()
        {
            // Discards pending requests and reinitializes every pooled popup, leaving each hidden,
            // inactive and in STANDBY.
            _reservedFactors.Clear();
            foreach (DamagePopup dp in _damagePopups)
            {
                dp.Initialize();
            }
        }

        //すでに使用中のダメージポップを後にずらすように指定位置丸が繰り返し使用される
        private int CircularLoop(int value)
        {
            // Increments and wraps: 98 becomes 99, and 99 becomes 0.
            return (value += 1) % MaxDisplay;
        }

        private Vector3 PositionVariance(Vector3 pos)
        {
            //周辺に。表示するパターンも実装しておく
            float variance = 0.3f;

            pos.x += Random.Range(-variance, variance);
            pos.y += Random.Range(-variance, variance);
            pos.z += Random.Range(-variance, variance);

            return pos;
        }

        private void StackFactor(Vector3 targetPos, int damage, UiUtils.ColorType color, string subText, UiUtils.ColorType subColor, MmBuff.ProcessType processType, bool isDamageReduction = false)
        {
            PopupFactor factor = new PopupFactor();
            factor.SetFactor(targetPos, damage, color, subText, subColor, processType, isDamageReduction);
            _reservedFactors.Enqueue(factor);
        }

        private void PopFactor()
        {
            PopupFactor factor = _reservedFactors.Dequeue();
            // The slot is reused whether or not it is still showing a popup; DamagePopup.Setup
            // restarts it with the new content.
            _damagePopups[_selectIndex].Setup(factor);
            _selectIndex = CircularLoop(_selectIndex);
        }

        public override void MenuInitualize()
        {
            if (_damagePopup == null)
            {
                // Loads the popup prefab from a Resources folder once and keeps it across later
                // initializations.
                _damagePopup = Resources.Load<GameObject>("DamagePopup");
            }
            if(_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            // The sequence advances only after the whole pool has been built.
            StartCoroutine(MakeListDamagePopup(() =>
            {
                MenuManager.Instance.MenuSequenceNext(this);
            }));
        }

        public override void MenuStartWait()
        {
        }

        public override void MenuStart()
        {
            ResetPopup();

            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuIn()
        {
            _canvasGroup.alpha = 1f;
            CanMovingPopup = true;

            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            // Consumes one request per frame, so a burst of N requests appears over N frames.
            if (gameObject.activeSelf)
            {
                if (_reservedFactors.Count > 0)
                {
                    PopFactor();
                }
            }
        }

        public override void MenuFixedUpdate()
        {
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

        public override void Refresh()
        {
            ResetPopup();
        }

        public override void MainMenuOpen()
        {
            // Hides all popups and sets CanMovingPopup to false, which freezes their rise, display
            // timers and fades until MainMenuClose.
            _canvasGroup.alpha = 0f;
            CanMovingPopup = false;
        }

        public override void MainMenuClose()
        {
            _canvasGroup.alpha = 1f;
            CanMovingPopup = true;
        }

        //インスタンス
        private DamagePopup CreateInstance()
        {
            DamagePopup obj = Instantiate(_damagePopup, this.gameObject.transform).GetComponent<DamagePopup>();
            obj.Initialize();

            return obj;
        }

        private IEnumerator MakeListDamagePopup(UnityAction complete)
        {
            // Clearing first keeps IsCompleteMakeList false until all instances exist, so Create
            // calls are dropped during a rebuild.
            _damagePopups.Clear();

            while (IsLoadingResource())
            {
                yield return null;
            }

            // Each instance is parented under this object and initialized, which leaves it
            // inactive in STANDBY.
            for (int i = 0; i < MaxDisplay; i++)
            {
                _damagePopups.Add(CreateInstance());
            }

            while(!IsCompleteMakeList())
            {
                yield return null;
            }
            complete();
        }

        private bool IsLoadingResource()
        {
            return _damagePopup == null;
        }

        private bool IsCompleteMakeList()
        {
            return _damagePopups.Count == MaxDisplay;
        }
    }
}
