/*
 * Builds a single rotating status icon for the active player character, with a countdown gauge.
 * Initialize captures the character's buff list and creates an idle and a show state. Each
 * StatusUpdate call ticks the state machine. Idle rebuilds the icon list from bad conditions and
 * buffs, then picks the entry at _index. Show displays that entry and fills the gauge from its
 * buff's remaining time. Show then hands back to idle, and _index advances on the way out, so
 * repeated calls step through the icons one after another.
 */
using System.Collections.Generic;
using Dogs.Character;
using Dogs.Core;
using Dogs.Master;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
	/// <summary>
	/// バフアイコン生成管理クラス
	/// </summary>
	public class BuffIconController : MonoBehaviour
	{
		[SerializeField] private Image _buffIcon;
		[SerializeField] private MenuText _buffText;
		[SerializeField] private BuffIconSprites _buffIconSprites;
		[SerializeField] private Image _buffGauge;

		/// <summary>
		/// Taken from the active character once in Initialize. Both UpdateBuffIconList and
		/// GetBuffEntity read from this field.
		/// </summary>
		private IReadOnlyList<BuffEntity> _processTypeList;
		private List<CharacterEntity.ConditionType> _badConditionList;

		/// <summary>
		/// Rebuilt on every idle tick: condition icons come first in their given order, then buff
		/// icons that are not already present.
		/// </summary>
		private List<BuffIconType> _buffIconList = new List<BuffIconType>();
		/// <summary>
		/// Index into _buffIconList of the icon to show. The show state raises it on exit, and the
		/// idle state wraps it back to 0 once it runs past the end.
		/// </summary>
		private int _index;
		private BuffIconType _buffIconType = BuffIconType.NONE;
		/// <summary>
		/// Buff whose timer drives the gauge. It is null when no buff in _processTypeList matches
		/// the shown icon type.
		/// </summary>
		private BuffEntity _targetBuffEntity;
		private UIInnerStateMachine _stateMachine;
		private IdleState _idleState;
		private ShowState _showState;
		/// <summary>
		/// StatusUpdate does nothing until Initialize has created the state machine, which avoids a
		/// null reference on _stateMachine.
		/// </summary>
		private bool _initalized;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
			_initalized = true;
			_processTypeList = GameManager.GetActivePc().Buffs;
			// The bad-condition list is read here first; the idle tick fetches it again on each
			// pass.
			_badConditionList = GameManager.GetActivePc().GetBadCondition();

			// ステートの生成 
			_idleState = new IdleState(this);
			_showState = new ShowState(this);

			// 初期ステートを設定するステートマシン生成 
			_stateMachine = new UIInnerStateMachine(_idleState);
		}

		public enum BuffIconType
		{
			NONE,
			SPEED,
			INCREASE_DAMAGE,
			REDUCE_DAMAGE,
			BURNING,
			FREEZE,
			POISON,
			SLOW
		}

		/// <summary>
		/// デバフリスト更新
		/// </summary>
		/// <param name="processTypes"></param>
		/// <param name="conditionTypes"></param>
		public void UpdateBuffIconList(IReadOnlyList<BuffEntity> processTypes, List<CharacterEntity.ConditionType> conditionTypes)
		{
			// Each call starts from an empty list. For example, conditions [POISON, POISON] with
			// buffs [SPEED, SPEED] give [POISON, POISON, SPEED]. Duplicate conditions are kept,
			// but buffs are checked with Contains and added once.
			_buffIconList.Clear();

			// バッドステータスを回す
			foreach (var t in conditionTypes)
			{
				BuffIconType icon = ConditionTypeToBuffIconType(t);
				if (icon == BuffIconType.NONE) continue;
				_buffIconList.Add(icon);
			}

			// バフを回す
			foreach (var t in _processTypeList)
			{
				// The buff entries are read from _processTypeList, the list captured in
				// Initialize.
				BuffIconType icon = ProcessTypeToBuffIconType(t);
				if (icon == BuffIconType.NONE) continue;
				if (_buffIconList.Contains(icon)) continue;
				_buffIconList.Add(icon);
			}
		}

		/// <summary>
		/// ProcessTypeからBuffEntityに変換
		/// </summary>
		/// <param name="buffEntity"></param>
		/// <returns></returns>
		private BuffIconType ProcessTypeToBuffIconType(BuffEntity buffEntity)
		{
			switch (buffEntity.MmBuff.ProcessType)
			{
				case MmBuff.ProcessType.NONE:
					return BuffIconType.NONE;
				case MmBuff.ProcessType.SPEED:
					// A SPEED buff whose first parameter is below zero maps to NONE and gets no
					// icon. A parameter of exactly 0 still counts as SPEED.
					if (buffEntity.MmBuff.GetParam(0) >= 0)
					{
						return BuffIconType.SPEED;
					}
					else
					{
						return BuffIconType.NONE;
					}
				case MmBuff.ProcessType.INCREASE_DAMAGE:
					return BuffIconType.INCREASE_DAMAGE;
				case MmBuff.ProcessType.REDUCE_DAMAGE:
					return BuffIconType.REDUCE_DAMAGE;
				default:
				{
					return BuffIconType.NONE;
				}
			}
		}

		/// <summary>
		/// ConditionTypeからBuffIconTypeに変換
		/// </summary>
		/// <param name="conditionType"></param>
		/// <returns></returns>
		private BuffIconType ConditionTypeToBuffIconType(CharacterEntity.ConditionType conditionType)
		{
			switch (conditionType)
			{
				case CharacterEntity.ConditionType.BURNING:
					return BuffIconType.BURNING;
				case CharacterEntity.ConditionType.FREEZE:
					return BuffIconType.FREEZE;
				case CharacterEntity.ConditionType.POISON:
					return BuffIconType.POISON;
				case CharacterEntity.ConditionType.SLOW:
					return BuffIconType.SLOW;
				default:
					return BuffIconType.NONE;
			}
		}

		/// <summary>
		/// IConTypeからBuffEntityを取得
		/// </summary>
		/// <param name="iconType"></param>
		/// <returns></returns>
		private BuffEntity GetBuffEntity(BuffIconType iconType)
		{
			BuffEntity buffEntity = null;
			MmBuff.ProcessType type;
			// Maps the icon back to a buff process type. SLOW maps to SPEED, BURNING to DOT_FIRE
			// and POISON to DOT_POISON. Any other value maps to ProcessType.NONE.
			switch (iconType)
			{
				case BuffIconType.SPEED:
					type = MmBuff.ProcessType.SPEED;
					break;
				case BuffIconType.INCREASE_DAMAGE:
					type = MmBuff.ProcessType.INCREASE_DAMAGE;
					break;
				case BuffIconType.REDUCE_DAMAGE:
					type = MmBuff.ProcessType.REDUCE_DAMAGE;
					break;
				case BuffIconType.BURNING:
					type = MmBuff.ProcessType.DOT_FIRE;
					break;
				case BuffIconType.FREEZE:
					type = MmBuff.ProcessType.FREEZE;
					break;
				case BuffIconType.POISON:
					type = MmBuff.ProcessType.DOT_POISON;
					break;
				case BuffIconType.SLOW:
					type = MmBuff.ProcessType.SPEED;
					break;
				default:
					type = MmBuff.ProcessType.NONE;
					break;
			}

			if (_processTypeList == null) return buffEntity;
			// The first buff with the matching process type wins. Null is returned when nothing
			// matches or when the list was never set.
			foreach (var t in _processTypeList)
			{
				if (t.MmBuff.ProcessType != type) continue;
				buffEntity = t;
				break;
			}

			return buffEntity;
		}

		/// <summary>
		/// ステータスの更新
		/// </summary>
		public void StatusUpdate()
		{
			// Stays inert until Initialize has run, so a caller may tick this every frame from the
			// start.
			if (!_initalized)
			{
				return;
			}

			_stateMachine.StateMachineUpdate();
		}

		/// <summary>
		/// Buffアイコンの入れ替え
		/// </summary>
		/// <param name="type"></param>
		public void SetBuffIcon(BuffIconType type)
		{
			// Both objects are switched on before the switch. NONE then turns both off and resets
			// the fill to full. The default branch hides only the icon, which leaves the gauge
			// visible.
			_buffIcon.gameObject.SetActive(true);
			_buffGauge.gameObject.SetActive(true);
			switch (type)
			{
				case BuffIconType.NONE:
					_buffText.text = null;
					_buffIcon.gameObject.SetActive(false);
					_buffGauge.gameObject.SetActive(false);
					_buffGauge.fillAmount = 1;
					break;
				case BuffIconType.BURNING:
					// Each case loads its label from the master message table by key, then swaps
					// in the matching sprite from _buffIconSprites.
					_buffText.text = MasterManager.MessageTexts.Find("BUFF_ICON_BURNING").Text;
					_buffIcon.sprite = _buffIconSprites.DotFire;
					break;
				case BuffIconType.POISON:
					_buffText.text = MasterManager.MessageTexts.Find("BUFF_ICON_POISON").Text;
					_buffIcon.sprite = _buffIconSprites.DotPoison;
					break;
				case BuffIconType.SPEED:
					_buffText.text = MasterManager.MessageTexts.Find("BUFF_ICON_SPEED").Text;
					_buffIcon.sprite = _buffIconSprites.SpeedUp;
					break;
				case BuffIconType.SLOW:
					_buffText.text = MasterManager.MessageTexts.Find("BUFF_ICON_SLOW").Text;
					_buffIcon.sprite = _buffIconSprites.Slow;
					break;
				case BuffIconType.INCREASE_DAMAGE:
					_buffText.text = MasterManager.MessageTexts.Find("BUFF_ICON_INCREASE＿DAMAGE").Text;
					_buffIcon.sprite = _buffIconSprites.IncreaseDamage;
					break;
				case BuffIconType.REDUCE_DAMAGE:
					_buffText.text = MasterManager.MessageTexts.Find("BUFF_ICON_REDUCE＿DAMAGE").Text;
					_buffIcon.sprite = _buffIconSprites.ReduceDamage;
					break;
				case BuffIconType.FREEZE:
					_buffText.text = MasterManager.MessageTexts.Find("BUFF_ICON_FREEZE").Text;
					_buffIcon.sprite = _buffIconSprites.Freeze;
					break;
				default:
					_buffText.text = null;
					_buffIcon.gameObject.SetActive(false);
					break;
			}
		}

		/// <summary>
		/// アイコンのクリア処理
		/// </summary>
		private void ClearIcon()
		{
			SetBuffIcon(BuffIconType.NONE);
		}

		/// <summary>
		/// ステートの状態のID
		/// </summary>
		private enum BuffIconControllerStateType
		{
			IDLE = 0,
			SHOW
		}

		/// <summary>
		/// バフアイコンステート管理の状態の基底クラス
		/// </summary>
		private abstract class BuffIconControllerState : StateBase
		{
			protected BuffIconController _buffIconController;
		}

		/// <summary>
		/// ステートの切り替え
		/// </summary>
		/// <param name="stateType"></param>
		private void ChangeState(BuffIconController.BuffIconControllerStateType stateType)
		{
			// Asking for the state that is already current is ignored, so the exit and enter hooks
			// do not run again. Otherwise _index would advance and the show timer would reset.
			if (_stateMachine.GetCurrentStateID() == (int)stateType)
			{
				return;
			}
			// 遷移先のステートクラスを生成して切り替える 
			switch (stateType)
			{
				case BuffIconControllerStateType.IDLE:
					_stateMachine.ChangeState(_idleState);
					break;

				case BuffIconControllerStateType.SHOW:
					_stateMachine.ChangeState(_showState);

					break;
			}
		}

		/// <summary>
		/// 待機状態
		/// </summary>
		private class IdleState : BuffIconControllerState
		{
			public IdleState(BuffIconController buffIconController)
			{
				_buffIconController = buffIconController;
				StateID = (int)BuffIconControllerStateType.IDLE;
			}

			public override void OnStateEnter()
			{
			}

			public override void OnStateExit()
			{
			}

			public override void StateUpdate()
			{
				// The bad conditions are fetched again from the active character on every idle
				// pass, so the list follows changes as they happen.
				_buffIconController._badConditionList = GameManager.GetActivePc().GetBadCondition();
				_buffIconController.UpdateBuffIconList(_buffIconController._processTypeList, _buffIconController._badConditionList);

				// With nothing to show, the index resets and the icon and gauge are hidden. The
				// state stays idle.
				if (_buffIconController._buffIconList.Count == 0)
				{
					_buffIconController._index = 0;
					_buffIconController.ClearIcon();
					return;
				}

				// Wraps the rotation. For example, with two icons, _index reaches 2 after the
				// second show and is set back to 0 here.
				if (_buffIconController._buffIconList.Count <= _buffIconController._index)
				{
					_buffIconController._index = 0;
				}

				_buffIconController._buffIconType = _buffIconController._buffIconList[_buffIconController._index];
				// The entity is looked up for the chosen type. The show state relies on it for the
				// gauge and returns at once when it is null.
				_buffIconController._targetBuffEntity = _buffIconController.GetBuffEntity(_buffIconController._buffIconType);
				_buffIconController.ChangeState(BuffIconControllerStateType.SHOW);
			}
		}

		/// <summary>
		/// 表示状態
		/// </summary>
		private class ShowState : BuffIconControllerState
		{
			private float _time;
			/// <summary>
			/// Seconds, measured in unscaled time, that one icon stays up before idle picks the
			/// next one.
			/// </summary>
			private float _showLimit = 0.7f;

			public ShowState(BuffIconController buffIconController)
			{
				_buffIconController = buffIconController;
				StateID = (int)BuffIconControllerStateType.SHOW;
			}

			public override void OnStateEnter()
			{
				// The timer is reset on entry, so each icon gets its own full 0.7 seconds.
				_time = 0;

				// The idle pass that switched here has just checked _index against the list, so
				// this index is in range.
				_buffIconController.SetBuffIcon(_buffIconController._buffIconList[_buffIconController._index]);
			}

			public override void OnStateExit()
			{
				// Advancing here is what moves the rotation to the next icon. This covers every
				// way of leaving the state, including the early null exit.
				_buffIconController._index++;
			}

			public override void StateUpdate()
			{
				// An icon with no matching buff, such as a condition with no buff of its mapped
				// process type, goes straight back to idle. Its icon is set on entry but the gauge
				// is not updated.
				if (_buffIconController._targetBuffEntity == null)
				{
					_buffIconController.ChangeState(BuffIconControllerStateType.IDLE);
					return;
				}

				// Unscaled time keeps the rotation and the gauge running even when Time.timeScale
				// is 0.
				_time += Time.unscaledDeltaTime;

				// Fill is the remaining fraction of the buff. For example, TimeRemaining 3 against
				// MmBuff.Time 6 gives 0.5.
				_buffIconController._buffGauge.fillAmount =
					_buffIconController._targetBuffEntity.TimeRemaining / _buffIconController._targetBuffEntity.MmBuff.Time;

				if (_time > _showLimit)
				{
					_buffIconController.ChangeState(BuffIconControllerStateType.IDLE);
					return;
				}

				// UpdateBuffIconList is public, so the list can change while an icon is shown. If
				// the shown type has gone from the list, the state returns to idle early.
				if (!_buffIconController._buffIconList.Contains(_buffIconController._buffIconType))
				{
					_buffIconController.ChangeState(BuffIconControllerStateType.IDLE);
					return;
				}
			}
		}
	}
}
