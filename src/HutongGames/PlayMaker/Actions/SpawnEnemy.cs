/*
 * Spawns an enemy by id and stores the created GameObject in an FSM variable. Spawn works out the
 * position, either absolute or as an offset from the player. It takes the rotation from the first
 * of euler angle, direction or look-at point that is set. It then waits for the enemy's effects to
 * load and asks the dungeon manager to spawn. The instance is stored only once the callback
 * reports it, and Finish follows, so the state does not move on before the spawn is reported done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dogs.Core;
using Dogs.Library;
using HutongGames.PlayMaker;
using Dogs.Map;
using UnityEngine;
using Dogs.Character;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("エネミーをスポーンする")]
    public class SpawnEnemy : FsmStateAction
    {
		public enum Type
		{
			AbsoluteCoodinate,
			RelativeCoodinate,
		}

        [RequiredFieldAttribute]
        public FsmString enemyId;

        [ActionSection("Position")]
        [RequiredFieldAttribute]
        [TooltipAttribute("絶対座標／PCからの相対座標")]
        public Type positionType;
        /// <summary>
        /// Used as-is for AbsoluteCoodinate; for RelativeCoodinate it is added to the player's
        /// position as an offset.
        /// </summary>
        [RequiredFieldAttribute]
        public FsmVector3 position;

        /// <summary>
        /// Yaw in degrees about the up axis; when set it takes priority over direction and lookAt.
        /// </summary>
        [ActionSection("Rotation")]
        [TooltipAttribute("向きをオイラー角で指定")]
        public FsmFloat eularAngle;
        [TooltipAttribute("向きを方向ベクトルで指定")]
        public FsmVector3 direction;
        [TooltipAttribute("向きを注視点で指定")]
        public FsmVector3 lookAt;

        [ActionSection("Result")]
        [UIHint(UIHint.Variable)]
        public FsmGameObject storeGameObject;

        /// <summary>
        /// 初期化.
        /// </summary>
        public override void Reset()
        {
            enemyId = "";

            positionType = Type.AbsoluteCoodinate;
            position = Vector3.zero;

            // These three start as none, so the rotation falls back to identity unless one of them
            // is set.
            eularAngle = new FsmFloat { UseVariable = true };
            lookAt = new FsmVector3 { UseVariable = true };
            direction = new FsmVector3 { UseVariable = true };

            storeGameObject = new FsmGameObject { UseVariable = true };
        }

        /// <summary>
        /// 処理開始.
        /// </summary>
        public override void OnEnter()
        {
            StartCoroutine(Spawn());
        }

        private IEnumerator Spawn()
        {
            var decidedPosition = this.position.Value;
            if (this.positionType == Type.RelativeCoodinate)
            {
                // Relative mode needs the game manager to return a player object at spawn time.
                var playerCtrler = GameManager.GetPlayerGameObject();
                decidedPosition = playerCtrler.transform.position + this.position.Value;
            }

            Quaternion decidedRotation;
            if (!this.eularAngle.IsNone)
            {
                // For example, eularAngle 90 gives a rotation facing world +X.
                decidedRotation = Quaternion.Euler(0, this.eularAngle.Value, 0);
            }
            else if (!this.direction.IsNone)
            {
                // The vector is flattened onto the horizontal plane and normalized, so only its
                // heading counts; (1, 5, 0) faces +X, and a purely vertical vector flattens to
                // zero, leaving no heading.
                var direction = Vector3.ProjectOnPlane(this.direction.Value, Vector3.up).normalized;
                decidedRotation = Quaternion.LookRotation(direction, Vector3.up);
            }
            else if (!this.lookAt.IsNone)
            {
                // The heading is measured from the position already decided, so in relative mode
                // the player offset is applied before the look-at direction is computed.
                var direction = Vector3.ProjectOnPlane(this.lookAt.Value - decidedPosition, Vector3.up).normalized;
                decidedRotation = Quaternion.LookRotation(direction, Vector3.up);
            }
            else
            {
                decidedRotation = Quaternion.identity;
            }

            // The coroutine waits until the effect ids gathered for this enemy id have loaded, and
            // only then sends the spawn request.
            yield return LoadEnemyFx(this.enemyId.Value);

            GameObject spawned = null;
            var done = false;
            DungeonManager.SpawnEnemy(
                this.enemyId.Value,
                decidedPosition,
                decidedRotation,
                instance =>
                {
                    // The callback sets the flag, which the WaitUntil below polls every frame;
                    // spawned holds whatever instance the callback passes.
                    done = true;
                    spawned = instance;
                });

            yield return new WaitUntil(() => done);
            storeGameObject.Value = spawned;

            Finish();
        }

        /// <summary>
        /// Collects the effect ids that the enemy id needs into a new list, then yields on loading
        /// that list.
        /// </summary>
        private static IEnumerator LoadEnemyFx( string enemyId ) 
        {
            var loadList = new System.Collections.Generic.List<string>();
            FxUtils.CollectEnemyFxId(enemyId, ref loadList);
            yield return FxUtils.Load(loadList);
        }
    }
}
