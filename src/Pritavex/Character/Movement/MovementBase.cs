using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Library;
using System;
using UnityEngine;

namespace Pritavex.Character.Movement
{
	/// <summary>
	/// 動きの基準
	/// </summary>
	public abstract class MovementBase : MonoBehaviour
	{
		/// <summary>
		/// 旋回が停止する閾値
		/// </summary>
		public const float TURN_TO_THRESHOLD = 3f;

		/// <summary>
		/// Set by Initialize; most members dereference it and must not be called before.
		/// </summary>
		[NonSerialized]
		private CharacterBrainBase _brain;

		private global::Pritavex.Battle.ReferenceHelper _turnToObjct;

		private Vector3 _turnTo;

		private bool _turning;

		private bool _hardLock;

		/// <summary>
		/// Brain
		/// </summary>
		public CharacterBrainBase Brain
		{
			get
			{
				return _brain;
			}
		}

		/// <summary>
		/// 移動目指している座標
		/// </summary>
		public abstract Vector3 PositionMoveTo { get; }

		/// <summary>
		/// 旋回目指している座標
		/// </summary>
		public Vector3 PositionTurnTo
		{
			get
			{
				if (_turnToObjct != null)
				{
					return _turnToObjct.Position;
				}
				return _turnTo;
			}
		}

		/// <summary>
		/// 移動させられるか
		/// </summary>
		/// <returns></returns>
		public virtual bool IsMovable()
		{
			return Speed != 0f;
		}

		/// <summary>
		/// 旋回させられるか
		/// </summary>
		/// <returns></returns>
		public virtual bool IsTurnable()
		{
			return AngularSpeed != 0f;
		}

		/// <summary>
		/// 子クラスによる初期化
		/// </summary>
		protected abstract void OnInitialize();

		protected virtual void Update()
		{
			if (IsAutoMoving())
			{
				// Auto moving turns the body toward the move target each frame, capped at
				// AngularSpeed*deltaTime; e.g. 30 deg/s at 0.02 s gives 0.6 degrees, and a smaller
				// remaining angle is taken whole to avoid overshoot.
				float signedAngleOnPlane = Utils.GetSignedAngleOnPlane(_brain.transform.forward, PositionMoveTo - _brain.transform.position);
				float step = AngularSpeed * TimeManager.SystemTime.DeltaTime;
				step = Mathf.Abs(signedAngleOnPlane) < step ? signedAngleOnPlane : (Mathf.Sign(signedAngleOnPlane) * step);
				_brain.transform.Rotate(Vector3.up, step, Space.Self);
			}
			if (IsAutoTurning())
			{
				float signedAngleOnPlane2 = Utils.GetSignedAngleOnPlane(_brain.transform.forward, PositionTurnTo - _brain.transform.position);
				float step = AngularSpeed * TimeManager.SystemTime.DeltaTime;
				step = Mathf.Abs(signedAngleOnPlane2) < step ? signedAngleOnPlane2 : (Mathf.Sign(signedAngleOnPlane2) * step);
				_brain.transform.Rotate(Vector3.up, step, Space.Self);
				// A hard lock keeps tracking the target indefinitely; otherwise turning ends
				// within 3 degrees, matching TURN_TO_THRESHOLD.
				if (!_hardLock && Mathf.Abs(GetRemainingAngle()) < 3f)
				{
					StopTurning();
				}
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="brain"></param>
		public void Initialize(CharacterBrainBase brain)
		{
			_brain = brain;
			OnInitialize();
		}

		/// <summary>
		/// リセット
		/// </summary>
		public void ResetMovement()
		{
			StopTurning();
			StopMoving();
		}

		/// <summary>
		/// 移動を中止させる
		/// </summary>
		public void StopMoving()
		{
			// Stopping movement also cancels turning, so turning alone is never left running.
			StopTurning();
			StopMovingProcedure();
		}

		/// <summary>
		/// 旋回を中止させる
		/// </summary>
		public void StopTurning()
		{
			_turning = false;
			_hardLock = false;
		}

		/// <summary>
		/// 指定した座標へ移動させる
		/// </summary>
		/// <param name="pos"></param>
		public void MoveTo(Vector3 pos)
		{
			StopTurning();
			MoveToProcedure(pos, false);
		}

		/// <summary>
		/// 指定した座標へ即時に移動させる
		/// </summary>
		/// <param name="pos"></param>
		public void MoveToImmediate(Vector3 pos)
		{
			StopTurning();
			MoveToProcedure(pos, true);
		}

		/// <summary>
		/// 相対座標へ移動させる
		/// </summary>
		/// <param name="move"></param>
		public void MoveBy(Vector3 move)
		{
			MoveTo(_brain.transform.position + move);
		}

		/// <summary>
		/// 相対座標へ即時に移動させる
		/// </summary>
		/// <param name="move"></param>
		public void MoveByImmediate(Vector3 move)
		{
			MoveToImmediate(_brain.transform.position + move);
		}

		/// <summary>
		/// 指定した座標を向かせる
		/// </summary>
		/// <param name="pos"></param>
		public void TurnTo(Vector3 pos, bool hardLock = false)
		{
			// Turning cancels movement first, then sets the turn state, since StopMoving clears
			// it.
			StopMoving();
			_turning = true;
			_turnTo = pos;
			_turnToObjct = null;
			_hardLock = hardLock;
		}

		/// <summary>
		/// 指定した座標を向かせる
		/// </summary>
		/// <param name="target"></param>
		public void TurnTo(global::Pritavex.Battle.ReferenceHelper target, bool hardLock = false)
		{
			StopMoving();
			_turning = true;
			// The object target takes priority in PositionTurnTo, so the fixed point is zeroed
			// only for clarity.
			_turnTo = Vector3.zero;
			_turnToObjct = target;
			_hardLock = hardLock;
		}

		/// <summary>
		/// 指定した座標を即時に向かせる
		/// </summary>
		/// <param name="pos"></param>
		public void TurnToImmediate(Vector3 pos)
		{
			// The target is flattened to the body's height so the body only yaws; a zero direction
			// is skipped because LookRotation cannot use it.
			pos.y = _brain.transform.position.y;
			Vector3 dir = pos - _brain.transform.position;
			if (dir.sqrMagnitude > 0f)
			{
				_brain.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
			}
		}

		/// <summary>
		/// 指定した角度分旋回させる
		/// </summary>
		/// <param name="angle"></param>
		public void TurnBy(float angle)
		{
			TurnTo(_brain.transform.position + Quaternion.Euler(0f, angle, 0f) * _brain.transform.forward);
		}

		/// <summary>
		/// 指定した角度分即時に旋回させる
		/// </summary>
		/// <param name="angle"></param>
		public void TurnByImmediate(float angle)
		{
			TurnToImmediate(_brain.transform.position + Quaternion.Euler(0f, angle, 0f) * _brain.transform.forward);
		}

		/// <summary>
		/// 自動移動中か
		/// </summary>
		/// <returns></returns>
		public abstract bool IsAutoMoving();

		/// <summary>
		/// 自動旋回中か
		/// </summary>
		/// <returns></returns>
		public bool IsAutoTurning()
		{
			return _turning;
		}

		/// <summary>
		/// 残りの距離を取得(m)
		/// </summary>
		public abstract float GetRemainingDistance();

		/// <summary>
		/// 残りの角度を取得(deg)
		/// </summary>
		public float GetRemainingAngle()
		{
			// Both vectors are projected onto the ground plane so height differences do not add to
			// the angle; the result is 0 to 180 and unsigned.
			return Vector3.Angle(Vector3.ProjectOnPlane(_brain.transform.forward, Vector3.up), Vector3.ProjectOnPlane(PositionTurnTo - _brain.transform.position, Vector3.up));
		}

		/// <summary>
		/// 移動、旋回自動実行中か
		/// </summary>
		/// <returns></returns>
		public bool IsAutoControlling()
		{
			return IsAutoMoving() || IsAutoTurning();
		}

		/// <summary>
		/// 残りの距離(2乗値)を取得
		/// </summary>
		public abstract float GetRemainingSqrDistance();

		/// <summary>
		/// 幅
		/// </summary>
		public abstract float Radius { get; set; }

		/// <summary>
		/// 速さ
		/// </summary>
		public abstract float Speed { get; set; }

		/// <summary>
		/// 旋回速度(deg/s)
		/// </summary>
		public abstract float AngularSpeed { get; set; }

		/// <summary>
		/// 停止位置
		/// </summary>
		public abstract float StoppingDistance { get; set; }

		/// <summary>
		/// 内部動作の移動予定速度を取得
		/// </summary>
		public abstract Vector3 GetDesiredVelocity();

		/// <summary>
		/// 指定した座標に即時に移動
		/// </summary>
		public abstract void ResetTransform(Vector3 pos, Quaternion rot);

		/// <summary>
		/// 範囲内にランダムで移動する
		/// </summary>
		public abstract void MoveByRandom(Vector3 pos, float range);

		/// <summary>
		/// 移動中断処理
		/// </summary>
		protected abstract void StopMovingProcedure();

		/// <summary>
		/// 移動開始処理
		/// </summary>
		/// <param name="pos"></param>
		/// <param name="immediately"></param>
		protected abstract void MoveToProcedure(Vector3 pos, bool immediately);
	}
}
