/*
 * Draws one enemy's HP gauge, positioned over its target on screen. Setup binds the entity, its
 * target object and that object's CharacterBrain, then shows the gauge. From then on, while the
 * object is active, LateUpdate fades the gauge out while the brain reports Ignore. It hides the
 * gauge once the target is gone or the entity is dead, and keeps its position and HP value
 * current.
 */
using UnityEngine;
using Dogs.Character;


namespace Garvaren.UI
{
    /// <summary>
    /// 敵ライフ
    /// </summary>
    public class EnemyHpHud : MonoBehaviour
    {
        [SerializeField][Header("HPゲージコントローラー")]
        private InterpolationGaugeController _gaugeController = null;
        [SerializeField][Header("自身のキャンバスグループ")]
        private CanvasGroup _canvasGroup;

        protected GameObject _target = null;          // ターゲット
        protected CharacterEntity _entity = null;      // エネミーエンティティ
        protected CharacterBrain _brain = null;        // エネミーのAI(表示制御に使用)

        /// <summary>
        /// Screen space offset added to the target's projected Y, so the gauge sits 130 units above
        /// the target's pivot.
        /// </summary>
        private readonly float DisplayPositionCorrectionY = 130;    // ターゲットに対する表示の位置補正（Y軸）

        // エネミーエンティティーの取得
        public CharacterEntity CharacterEntity
        {
            get
            {
                return this._entity;
            }
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="entity">エネミーエンティティー</param>
        /// <param name="target">ターゲットになるオブジェクト</param>
        public virtual void Setup(CharacterEntity entity, GameObject target)
        {
            this._target = target;
            this._entity = entity;
            // target must be non-null here. The brain may be absent, in which case CheckHide does
            // nothing.
            this._brain = this._target.GetComponent<CharacterBrain>();

            this._gaugeController.Initialize();

            this.UpdatePos();
            this.UpdateHp();

            this.SetVisible(true);
        }

        /// <summary>
        /// 表示/非表示の切り替え
        /// </summary>
        /// <param name="visible">true=表示/false=非表示</param>
        public void SetVisible(bool visible)
        {
            if (null == this._canvasGroup)
            {
                return;
            }

            // Position and HP are refreshed before activation so the gauge does not show stale
            // values for a frame. Hiding both zeroes alpha and deactivates the object, which stops
            // LateUpdate until the gauge is shown again.
            if (visible)
            {
                this._canvasGroup.alpha = 1;
                this.UpdatePos();
                this.UpdateHp();
                gameObject.SetActive(true);
                return;
            }
            this._canvasGroup.alpha = 0;
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// 位置更新
        /// </summary>
        protected virtual void UpdatePos()
        {
            if (null == this._target)
            {
                return;
            }
            // Projects the target's world position onto the screen with Camera.main.
            Vector3 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, this._target.transform.position);
            pos.y += DisplayPositionCorrectionY;
            transform.position = pos;
        }

        /// <summary>
        /// Hp更新
        /// </summary>
        private void UpdateHp()
        {
            if (null == this._entity || this._gaugeController == null)
            {
                return;
            }
            this._gaugeController.UpdateValue(this._entity.Hp, this._entity.GetMaxHp());
        }

        /// <summary>
        /// 死亡したかをチェックする
        /// </summary>
        private void CheckDead()
        {
            // A destroyed target compares equal to null in Unity, so it counts as dead too.
            if (null == _target || (null != this._entity && this._entity.IsDead()))
            {
                this.Dead();
            }
        }

        /// <summary>
        /// 非表示にできるかを毎回チェック
        /// </summary>
        protected virtual void CheckHide()
        {
            if (this._brain == null)
            {
                return;
            }
            // Only alpha changes here and the object stays active, so the gauge reappears once
            // Ignore turns false.
            if (this._brain.Ignore)
            {
                this._canvasGroup.alpha = 0;
                return;
            }
            this._canvasGroup.alpha = 1;
        }

        /// <summary>
        /// 死亡した時に消える
        /// </summary>
        protected virtual void Dead()
        {
            this.SetVisible(false);
        }

        /// <summary>
        /// 最後に呼ばれる更新
        /// </summary>
        void LateUpdate()
        {
            // The checks run before the updates, so a gauge hidden by CheckDead still gets one
            // last position and HP update in the same frame.
            if (!this.gameObject.activeSelf)
            {
                return;
            }
            this.CheckHide();
            this.CheckDead();
            this.UpdatePos();
            this.UpdateHp();
        }
    }
}
