/*
 * Drives a keyboard or gamepad cursor over a graph of MenuCursorTarget nodes, and is meant to be
 * ticked once per frame through CursorUpdate. Each tick first honours the input lock and an
 * optional wait for the left stick to return to centre. A decide, cancel or function button then
 * fires the current target's event. Only if no button was pressed and the repeat timer has run out
 * does it read the stick or direction buttons to move to a neighbour. A move defocuses the old
 * target, focuses the new one and plays a move sound, and holding one direction repeats faster and
 * faster.
 */
using UnityEngine;
using Garvaren.Core;
using Dogs.Core;

namespace Garvaren.UI
{
	/// <summary>
	/// メニュー系のカーソル挙動を持つクラス.
	/// </summary>
	public class MenuCursorBase : MonoBehaviour
	{
		/// <summary>
		/// スティックの有効角度判定
		/// </summary>
		private const float AXIS_EFFECTIVE_ANGLE = 0.5f;

		/// <summary>
		/// スティックの連続ウェイト時間　ウェイト時間を下げると、
		/// スティック操作での挙動がどんどん早くなる
		/// </summary>
		private const float REPEAT_WAIT_TIME = 0.2f;

		/// <summary>
		/// スティックのウェイト時間
		/// ウェイト時間を下げると、
		/// スティック操作での挙動がどんどん早くなる
		/// </summary>
		private float _repeatWait = 0f;

		/// <summary>
		/// 縦軸スティック名
		/// </summary>
		private const string STICK_VERTICAL = "Move Vertical";

		/// <summary>
		/// 横軸スティック名
		/// </summary>
		private const string STICK_HORIZONTAL = "Move Horizontal";

		/// <summary>
		/// デフォルトの決定音ID
		/// </summary>
		private const string DECIDE_SE = "CURSOR_DECIDE";

		/// <summary>
		/// 現在選択中のカーソル
		/// </summary>
		private MenuCursorTarget _current = null;

		/// <summary>
		/// 現在選択中のカーソルターゲット.
		/// </summary>
		public MenuCursorTarget Current { get { return _current; } }

		/// <summary>
		/// スティック入力ロック(CutIn中など)
		/// </summary>
		bool _inputLockFlag = false;

		/// <summary>
		/// コールバックでのページング処理有効フラグ
		/// trueでページング推奨
		/// falseで現在のコントロールを有効
		/// storeのページング処理で使用
		/// </summary>
		bool _stickCallBackFlag = false;

		/// <summary>
		/// 初期化処理.
		/// </summary>
		public void Initualize()
		{
			// Loads the decide and cancel button names from GameManager; InputControllerButton
			// reloads them on every call, so these values only last until the first button check.
			BUTTON_DECIDE = GameManager.GetControllerButtonDecide();
			BUTTON_CANCEL = GameManager.GetControllerButtonCancel();
		}

		/// <summary>
		/// スティックの位置ゼロ座標要求フラグ.
		/// </summary>
		bool _rezuestStickZeroPosition = false;

		/// <summary>
		/// コントローラーのスティックの位置ゼロ座標要求.
		/// モーダル系をまたいでスティック入力を制御したい時に指定する。
		/// </summary>
		public void RequestStickZeroPosition()
		{
			// CursorUpdate clears this flag only once both stick axes read near zero, so a stick
			// still held from a previous screen or modal cannot move the cursor here straight
			// away.
			_rezuestStickZeroPosition = true;
		}

		/// <summary>
		/// カーソル座標の更新処理.
		/// </summary>
		public void CursorUpdate()
		{
			// While locked, nothing runs: no centre check, no buttons, and the repeat timer does
			// not count down.
			if (_inputLockFlag) { return; }

			if (_rezuestStickZeroPosition)
			{
				// Both axes must lie strictly within ±0.01. GetLStickAxis returns 0 outside
				// gamepad mode, so in mouse mode the request clears on the first unlocked tick.
				if (GetLStickAxis(STICK_HORIZONTAL) < 0.01f && GetLStickAxis(STICK_HORIZONTAL) > -0.01f &&
					GetLStickAxis(STICK_VERTICAL) < 0.01f && GetLStickAxis(STICK_VERTICAL) > -0.01f)
				{
					_rezuestStickZeroPosition = false;
				}
				else
				{
					// The stick is still deflected, so buttons and stick are skipped for this
					// frame and the check runs again next frame.
					return;
				}
			}

			if (_current == null) { return; }
			// Button presses take priority: a frame with a button press neither moves the cursor
			// nor counts the repeat timer down.
			if (InputControllerButton()) { return; }
			// The timer only counts down on frames that reach this point, and it must run out
			// before the stick is read again.
			if (IsRepeatWaitLock()) { return; }
			InputControllerStickL();
		}

		/// <summary>
		/// 指定したターゲットに移動.
		/// </summary>
		/// <param name="target">移動先のターゲット.</param>
		public void ForceMove(MenuCursorTarget target)
		{
			if ( _inputLockFlag ) { return; }
			ChangeCursorTarget(target);
		}

		/// <summary>
		/// 現在、指定しているカーソルをＵＩから切り替える.
		/// </summary>
		/// <param name="target">切り替え先のカーソルターゲット.</param>
		private void ChangeCursorTarget(MenuCursorTarget target)
		{
			// A missing neighbour is ignored, so pushing toward an edge changes neither focus nor
			// sound.
			if (target == null) { return; }

			if (_current != null)
			{
				// The old target is defocused before the new one is focused. The target is not
				// compared with the current one, so moving to the target that already has focus
				// fires defocus and focus again.
				_current.OnDefocus.Invoke(_current);
			}
			_current = target;
			_current.OnFocus.Invoke(target);
			// The move sound plays for every accepted change, including ForceMove calls.
			SoundManager.Instance.PlaySe("CURSOR_MOVE", SoundManager.SeType.COMMON);
		}

		/// <summary>
		/// 左のスティック入力値を補正して返す.
		/// </summary>
		/// <param name="stickType">取得するスティックの補正モード</param>
		private float GetLStickAxis(string stickType)
		{
			float axis = 0.0f;
			// Outside gamepad mode the stick always reads 0, so stick movement and the centre
			// check do nothing there; the direction buttons in InputControllerStickL are still
			// read.
			if (!GameManager.IsGamePadMode()) { return axis; }

			// When Input.anyKey reports a held key or button, the axis is snapped to -1, 0 or +1
			// with a ±0.001 dead zone; otherwise the raw analog value is returned. Example: a raw
			// 0.3 becomes 1.0 in the first case but stays 0.3 in the second, which is below the
			// 0.5 needed to move.
			if(Input.anyKey)
			{
				if (Input.GetAxis(stickType) > 0.001f)
				{
					axis = 1.0f;
				}
				else if (Input.GetAxis(stickType) < -0.001f)
				{
					axis = -1.0f;
				}
				else
				{
					axis = 0.0f;
				}
			}
			else
			{
				return Input.GetAxis(stickType);
			}

			return axis;
		}

		/// <summary>
		/// 連続入力判定
		/// スティック操作を早くしたいが、
		/// 動かした時に変にガクガクしてしまうので、
		/// その変動を抑えつつ連続入力の判定をする
		/// </summary>
		private string _repeatKeyName = "";
		/// <summary>
		/// 連続入力判定用のスピード
		/// </summary>
		private float _repeatSpeed = 1.0f;

		/// <summary>
		/// 左のスティック入力.
		/// </summary>
		private bool InputControllerStickL()
		{
			if (_current == null)
			{
				Debug.LogWarning("InputControllerStickL Current is null.");
				return false;
			}
			bool isInput = false;
			// Records which direction fired this frame so the next call can tell a held direction
			// from a new one; the strings are only compared with each other.
			string repeatTargetKey = "";
			// カーソル移動
			if (GetLStickAxis(STICK_VERTICAL) > AXIS_EFFECTIVE_ANGLE || Input.GetButton(BUTTON_UP))
			{
				// Up and down fire OnUp/OnDown before moving, even when the neighbour is null and
				// the cursor stays put. The checks are tried in the order up, down, right, left
				// and only one fires, so a diagonal counts as vertical.
				_current.OnUp.Invoke(_current);
				ChangeCursorTarget(_current.Up);
				repeatTargetKey = "UP";
				isInput = true;
			}
			else if (GetLStickAxis(STICK_VERTICAL) < -AXIS_EFFECTIVE_ANGLE || Input.GetButton(BUTTON_DOWN))
			{
				_current.OnDown.Invoke(_current);
				ChangeCursorTarget(_current.Down);
				repeatTargetKey = "Down";
				isInput = true;
			}
			else if (GetLStickAxis(STICK_HORIZONTAL) > AXIS_EFFECTIVE_ANGLE || Input.GetButton(BUTTON_RIGHT))
			{
				// OnRight/OnLeft fire only after SetStickLeftRightCallBack(true); otherwise only
				// the move happens.
				if (_stickCallBackFlag)
				{
					_current.OnRight.Invoke(_current);
				}
				ChangeCursorTarget(_current.Right);
				repeatTargetKey = "Right";
				isInput = true;
			}
			else if (GetLStickAxis(STICK_HORIZONTAL) < -AXIS_EFFECTIVE_ANGLE || Input.GetButton(BUTTON_LEFT))
			{
				if (_stickCallBackFlag)
				{
					_current.OnLeft.Invoke(_current);
				}
				ChangeCursorTarget(_current.Left);
				repeatTargetKey = "Left";
				isInput = true;
			}

			// 入力があったかどうか
			if (isInput)
			{
				// 入力判定用時間をセット
				SetRepeatWait();
				// 今回と前回が同じ入力かどうか
				if (_repeatKeyName == repeatTargetKey)
				{
					// 徐々に早くする
					_repeatSpeed += 0.3f;
					// SetRepeatWait already ran with the speed from before this move, so each
					// increase applies from the following move. The first two moves of a hold each
					// wait 0.2 s and the third waits 0.2/1.3 ≈ 0.154 s. The speed reaches the cap
					// of 3 on the eighth move, after which each wait is about 0.067 s.
					if (_repeatSpeed > 3.0f)
					{
						_repeatSpeed = 3.0f;
					}
				}
				else
				{
					// 最低速度にする
					_repeatSpeed = 1.0f;
				}
				// 今回の入力キーを決定する
				_repeatKeyName = repeatTargetKey;
			}
			else
			{
				// 入力キー無しにセットする
				_repeatKeyName = "";
				// 最低速度にする
				_repeatSpeed = 1.0f;
			}

			return isInput;
		}

		/// <summary>
		/// A keyboard decide press counts only while neither Alt key is held.
		/// </summary>
		public bool IsKeyBoardEnter()
		{
			if (!Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt) && Input.GetButtonDown(BUTTON_DECIDE_KEYBOARD))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 決定音の再生設定を行うかどうか
		/// </summary>
		public bool _playSeEnabledButtonDecide = true;
		/// <summary>
		/// キャンセル音の再生設定を行うかどうか
		/// </summary>
		public bool _playSeEnabledButtonCancel = true;
		/// <summary>
		/// ファンクション１の再生設定を行うかどうか
		/// </summary>
		public bool _playSeEnabledButtonFunction1 = true;
		/// <summary>
		/// ファンクション２の再生設定を行うかどうか
		/// </summary>
		public bool _playSeEnabledButtonFunction2 = true;
		/// <summary>
		/// ファンクション３の再生設定を行うかどうか
		/// </summary>
		public bool _playSeEnabledButtonFunction3 = true;
		/// <summary>
		/// ファンクション４の再生設定を行うかどうか
		/// </summary>
		public bool _playSeEnabledButtonFunction4 = true;

		/// <summary>
		/// These are Input Manager button names passed to Input.GetButton/GetButtonDown; decide and
		/// cancel get replaced with names from GameManager, and the others keep these values.
		/// </summary>
		private string BUTTON_UP		= "Cursor Up";
		private string BUTTON_DOWN		= "Cursor Down";
		private string BUTTON_LEFT		= "Cursor Left";
		private string BUTTON_RIGHT		= "Cursor Right";
		private string BUTTON_DECIDE		= "Decide";
		private string BUTTON_CANCEL		= "Cancel";
		private string BUTTON_DECIDE_KEYBOARD = "Decide KeyBoard";
		private string BUTTON_CANCEL_KEYBOARD = "Cancel KeyBoard";
		private string BUTTON_FUNCTION1		= "Function1";
		private string BUTTON_FUNCTION2		= "Function2";
		private string BUTTON_FUNCTION3		= "ActionMenuInformation";
		private string BUTTON_FUNCTION4		= "Turret Rotate R";

		/// <summary>
		/// ボタン入力.
		/// </summary>
		private bool InputControllerButton()
		{
			// Buttons are read here only in gamepad mode; in mouse mode, clicks go through
			// MenuCursorTarget's pointer handlers.
			if (!GameManager.IsGamePadMode()) { return false; }

			if (_current == null)
			{
				Debug.LogWarning("InputControllerButton Current is null.");
				return false;
			}
			bool isInput = false;

			// キーコンフィグを考慮
			BUTTON_DECIDE = GameManager.GetControllerButtonDecide();
			BUTTON_CANCEL = GameManager.GetControllerButtonCancel();

			// 決定
			if (Input.GetButtonDown(BUTTON_DECIDE) || IsKeyBoardEnter())
			{
				// The else-if chain lets only one button act per frame, in the order decide,
				// cancel, then function 1 to 4. Cancel plays no sound here, and the other sounds
				// can be switched off through the public _playSeEnabled flags.
				_current.OnDecide.Invoke( _current );
				isInput = true;

				if (_playSeEnabledButtonDecide
					&& _current.OnDecide != null)
				{
					PlayDecideSe();
				}
			}
			// キャンセル
			else if (Input.GetButtonDown(BUTTON_CANCEL) || Input.GetButtonDown(BUTTON_CANCEL_KEYBOARD))
			{
				_current.OnCancel.Invoke( _current );
				isInput = true;
			}
			// ファンクション１
			else if (Input.GetButtonDown(BUTTON_FUNCTION1))
			{
				_current.OnFunction1.Invoke( _current );
				isInput = true;

				if (_playSeEnabledButtonFunction1
					&& _current.OnFunction1 != null)
				{
					PlayDecideSe();
				}
			}
			// ファンクション２
			else if (Input.GetButtonDown(BUTTON_FUNCTION2))
			{
				_current.OnFunction2.Invoke( _current );
				isInput = true;

				if (_playSeEnabledButtonFunction2
					&& _current.OnFunction2 != null)
				{
					PlayDecideSe();
				}
			}
			else if (Input.GetButtonDown(BUTTON_FUNCTION3))
			{
				_current.OnFunction3.Invoke(_current);
				isInput = true;

				if (_playSeEnabledButtonFunction3
					&& _current.OnFunction3 != null)
				{
					PlayDecideSe();
				}
			}
			else if (Input.GetButtonDown(BUTTON_FUNCTION4))
			{
				Debug.LogWarning("カーソル(BUTTON_FUNCTION4");
				_current.OnFunction4.Invoke(_current);
				isInput = true;

				if (_playSeEnabledButtonFunction4
					&& _current.OnFunction4 != null)
				{
					PlayDecideSe();
				}
			}

			return isInput;
		}

		/// <summary>
		/// 決定音を再生する。
		/// </summary>
		private void PlayDecideSe()
		{
			// A target's own non-empty sound ID wins and leaves decideSeId untouched. Otherwise
			// decideSeId is played and reset to the default, so a value set from outside (as
			// MenuDialog.SetDecideSeId does) lasts for one decide only.
			if (_current.GetDecideSoundID() != "")
			{
				string decideSoundId = _current.GetDecideSoundID();
				SoundManager.Instance.PlaySe(decideSoundId, SoundManager.SeType.COMMON);
			}
			else
			{
				SoundManager.Instance.PlaySe(decideSeId, SoundManager.SeType.COMMON);
				decideSeId = DECIDE_SE;
			}
		}

		/// <summary>
		/// 入力判定用ウェイト時間のセット
		/// </summary>
		private void SetRepeatWait()
		{
			// 0.2 s divided by the current speed, which lies between 1 and 3, gives a wait from
			// 0.2 s down to about 0.067 s.
			_repeatWait = REPEAT_WAIT_TIME / _repeatSpeed;
		}

		/// <summary>
		/// スティック入力判定ロック処理
		/// </summary>
		private bool IsRepeatWaitLock()
		{
			bool isLock = true;
			// Unscaled time keeps the repeat rate independent of Time.timeScale, even when the
			// scale is 0. Once the timer expires it is clamped to 0, so it stays unlocked until
			// the next move sets it again.
			_repeatWait -= Time.unscaledDeltaTime;
			if (_repeatWait < 0.0f)
			{
				_repeatWait = 0;
				isLock = false;
			}
			return isLock;
		}

		/// <summary>
		/// スティック入力ロックを行う.
		/// </summary>
		public void SetInputLock()
		{
			// Blocks CursorUpdate and ForceMove until ReleaseInputLock; pointer events on the
			// targets are not affected.
			_inputLockFlag = true;
		}

		/// <summary>
		/// スティック入力ロックを解除する.
		/// </summary>
		public void ReleaseInputLock()
		{
			_inputLockFlag = false;
		}

		/// <summary>
		/// Chooses whether horizontal moves also fire the target's OnLeft/OnRight; vertical moves
		/// fire OnUp/OnDown regardless.
		/// </summary>
		public void SetStickLeftRightCallBack(bool setFlag)
		{
			_stickCallBackFlag = setFlag;
		}

		/// <summary>
		/// Sound for a decide on a target with no sound ID of its own; PlayDecideSe puts it back to
		/// the default after playing it once.
		/// </summary>
		public string decideSeId = DECIDE_SE;
	}
}
