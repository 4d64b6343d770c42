/*
 * Manages enemy HP gauges on screen. Bosses share one fixed gauge, and each regular enemy gets its
 * own cloned EnemyHpHud, of which only the currently targeted one is shown. CreateHpHud is the
 * entry point: for a regular enemy it reuses the gauge found by entity or clones the template,
 * then switches visibility to that target, while a boss call hides the regular gauge.
 * ClearEnemyList, run from MenuInitualize and Refresh, destroys the clones and forgets both
 * targets. The whole layer is hidden and shown again through the CanvasGroup alpha when the main
 * menu opens and closes.
 */
using Dogs.Character;
using Garvaren.Core;
using System.Collections.Generic;
using UnityEngine;
using Garvaren.Character;


namespace Garvaren.UI
{
    /// <summary>
    /// 敵ライフ
    /// </summary>
    public class EnemyHpDisplayMenu : MenuSequenceBase
    {
        [SerializeField][Header("Boss用HUD")]
        private BossEnemyHpHud _bossHpHud = null;

        [SerializeField][Header("雑魚用HUD（複製用）")]
        private GameObject _hpHud = null;

        private CharacterEntity _currentEntity = null;        // 現在のターゲットしているエネミー情報
        private CharacterEntity _currentBossEntity = null;     // 現在のターゲットしているエネミー情報

        private List<EnemyHpHud> _enemyList = new List<EnemyHpHud>(); // 雑魚敵表示リスト

        private CanvasGroup _canvasGroup;

        /// <summary>
        /// Hpゲージインスタンスを作成する
        /// </summary>
        /// <param name="entity">エネミーエンティティー</param>
        /// <param name="target">ターゲットになるtransform</param>
        /// <param name="isBossEnemy">ボスエネミーか</param>
        public void CreateHpHud(CharacterEntity entity, GameObject target, bool isBossEnemy)
        {
            if (isBossEnemy)
            {
                // The boss gauge is set up, and the voice played, only when the boss entity
                // changes; repeated calls for the same boss skip both.
                if (this._currentBossEntity != entity)
                {
                    this._bossHpHud.Setup(entity, target);
                    this._currentBossEntity = entity;

                    Singleton<SoundManager>.Instance.PlayVoice("VOICE_SNORT");
                }

                // Targeting a boss hides the regular gauge and clears _currentEntity, so a later
                // call for that same enemy shows its gauge again instead of returning early.
                if (this._currentEntity != null)
                {
                    GetEnemyHpHud(this._currentEntity).SetVisible(false);
                    this._currentEntity = null;
                }
                
                return;
            }

            // Gauges are kept per entity, so a second call for an enemy only retargets. For
            // example, targeting A then B leaves both in the list with B shown; going back to A
            // hides B and shows A without cloning.
            if (!this.IsDuplicateEnemy(entity))
            {
                this._enemyList.Add(this.CreateInstance(entity, target));
            }
            this.UpdateTargetEnemy(entity);
        }

        /// <summary>
        /// すでに登録済みかどうか
        /// </summary>
        /// <param name="entity">エネミーエンティティー</param>
        bool IsDuplicateEnemy(CharacterEntity entity)
        {
            // Entities are compared by reference.
            return (null != this._enemyList.Find(delegate (EnemyHpHud m)
            {
                return (m.CharacterEntity == entity);
            }));
        }

        /// <summary>
        /// 指定エネミーのHPHud情報を返す
        /// </summary>
        /// <param name="entity">エネミーエンティティー</param>
        EnemyHpHud GetEnemyHpHud(CharacterEntity entity)
        {
            return this._enemyList.Find(delegate (EnemyHpHud m)
            {
                return m.CharacterEntity == entity;
            });
        }

        /// <summary>
        /// リスト内をクリアし、表示中HUDを削除する
        /// </summary>
        void ClearEnemyList()
        {
            foreach (EnemyHpHud hpHud in this._enemyList)
            {
                // Gauges are destroyed and _currentBossEntity is reset, so targeting the same boss
                // again after a clear runs Setup and shows the boss gauge.
                Destroy(hpHud.gameObject);
            }

            this._bossHpHud.SetVisible(false);

            this._enemyList.Clear();
            this._currentEntity = null;
            this._currentBossEntity = null;
        }

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="entity">エネミーエンティティー</param>
        /// <param name="target">ターゲットになるオブジェクト</param>
        /// <returns>インスタンス</returns>
        private EnemyHpHud CreateInstance(CharacterEntity entity, GameObject target)
        {
            // Returns null when no template is assigned or when the clone has no EnemyHpHud
            // component.
            if (null == this._hpHud)
            {
                return null;
            }
            EnemyHpHud instance = Instantiate(this._hpHud, this.gameObject.transform).GetComponent<EnemyHpHud>();

            if (null == instance)
            {
                return null;
            }
            // Setup also makes the new gauge visible. UpdateTargetEnemy then hides whichever gauge
            // was current before.
            instance.Setup(entity, target);
            return instance;
        }

        /// <summary>
        /// ターゲットエネミー切り替え
        /// </summary>
        /// <param name="entity">エネミーエンティティー</param>
        private void UpdateTargetEnemy(CharacterEntity entity)
        {
            // For the same target nothing changes. Otherwise the old gauge is hidden before the
            // new one is shown, and a null entity only hides the old one.
            if (this._currentEntity == entity)
            {
                return;
            }
            if (this._currentEntity != null)
            {
                GetEnemyHpHud(this._currentEntity).SetVisible(false);
            }
            if(entity != null)
            {
                GetEnemyHpHud(entity).SetVisible(true);
            }
            this._currentEntity = entity;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void MenuInitualize()
        {
            // 部屋に入った時に開かれるはずなのでリストをクリア
            this.ClearEnemyList();

            // The CanvasGroup is cached here. MainMenuOpen and MainMenuClose use it, so they
            // depend on this method having run.
            if(null == this._canvasGroup)
            {
                this._canvasGroup = GetComponent<CanvasGroup>();
            }
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        /// <summary>
        /// 開始前
        /// </summary>
        public override void MenuStartWait()
        {
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override void MenuStart()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        /// <summary>
        /// イン
        /// </summary>
        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void MenuUpdate()
        {

        }

        /// <summary>
        /// 固定更新
        /// </summary>
        public override void MenuFixedUpdate()
        {

        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        /// <summary>
        /// アウト
        /// </summary>
        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        /// <summary>
        /// リフレッシュ
        /// </summary>
        public override void Refresh()
        {
            // Refresh empties the gauges in the same way entering a room does.
            this.ClearEnemyList();
        }

        public override void MainMenuOpen()
        {
            this._canvasGroup.alpha = 0;
        }

        public override void MainMenuClose()
        {
            this._canvasGroup.alpha = 1;
        }
    }
}
