/*
 * Spawns a treasure box by id and stores the created GameObject in an FSM variable. Spawn works
 * out the position, either absolute or as an offset from the player. It takes the rotation from
 * the first of euler angle, direction or look-at point that is set. It then asks the dungeon
 * manager to spawn and waits for the callback before storing the instance and finishing. Unlike
 * the enemy spawn, there is no step that loads effects first.
 */
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Dogs.Map;
using UnityEngine;
using Dogs.Core;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("宝箱をスポーンする")]
    public class SpawnTreasureBox : FsmStateAction
    {
		public enum Type
		{
			AbsoluteCoodinate,
			RelativeCoodinate,
		}

        [RequiredFieldAttribute]
        public FsmString treasureBoxId;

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
            treasureBoxId = "";

            positionType = Type.AbsoluteCoodinate;
            position = Vector3.zero;

            // These three start as none, so the rotation is identity unless one of them is set.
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
            Vector3 decidedPosition;
            if (this.positionType == Type.AbsoluteCoodinate)
            {
                decidedPosition = this.position.Value;
            }
            else
            {
                // Relative mode needs the game manager to return a player object at spawn time.
                var player = GameManager.GetPlayerGameObject();
                decidedPosition = player.transform.position + this.position.Value;
            }

            Quaternion decidedRotation;
            // The order sets the priority: euler angle, then direction, then look-at point; for
            // example, eularAngle 90 faces world +X even if the others are set.
            if (!this.eularAngle.IsNone)
            {
                decidedRotation = Quaternion.Euler(0, this.eularAngle.Value, 0);
            }
            else if (!this.direction.IsNone)
            {
                // The vector is flattened onto the horizontal plane and normalized, so its
                // vertical part is ignored; (0, 3, 2) faces +Z.
                var direction = Vector3.ProjectOnPlane(this.direction.Value, Vector3.up).normalized;
                decidedRotation = Quaternion.LookRotation(direction, Vector3.up);
            }
            else if (!this.lookAt.IsNone)
            {
                // The heading is measured from the position already decided, so the look-at
                // direction includes any player offset.
                var direction = Vector3.ProjectOnPlane(this.lookAt.Value - decidedPosition, Vector3.up).normalized;
                decidedRotation = Quaternion.LookRotation(direction, Vector3.up);
            }
            else
            {
                decidedRotation = Quaternion.identity;
            }

            GameObject spawned = null;
            var done = false;
            DungeonManager.SpawnTreasureBox(
                this.treasureBoxId.Value,
                decidedPosition,
                decidedRotation,
                instance => {
                    // The callback sets the flag, which the WaitUntil below polls every frame;
                    // spawned holds whatever instance the callback passes.
                    done = true;
                    spawned = instance;
                });

            yield return new WaitUntil(() => done);
            // The stored value is written only after the callback, so later states can read the
            // spawned box.
            storeGameObject.Value = spawned;

            Finish();
        }
    }
}
