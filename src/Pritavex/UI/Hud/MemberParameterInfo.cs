/*
 * Draws one party member's name, HP, vehicle SP, action-wait gauge and active buff icon, and
 * slides the panel left while that member holds the action menu. Refresh runs every frame once
 * SetPartyIndex has set a non-negative index. It caches last values so text and colors change only
 * when the name, HP or SP change. It also caches the found brain and battle brain, so scene
 * lookups run only when the character or vehicle changes. Buffs with a UI effect name show one at
 * a time, rotating each real-time second, by activating the same-named child of the Buff object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Pritavex.Core;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Master;
using TMPro;

namespace Pritavex.UI.Hud
{
	public class MemberParameterInfo : MonoBehaviour {

		// パーティのどのメンバを表示するか
		private int		_partyIndex	=	-1;

		public static readonly Color ColorName = new Color32( 255, 255, 255, 255 );
		public static readonly Color ColorHp = new Color32( 245, 225, 143, 255 );
		public static readonly Color ColorSp = new Color32( 134, 255, 159, 255 );
		/// <summary>
		/// Warning colors by gauge fill: at or below 0.4, 0.2 and 0 the panel uses Lv2, Lv3 and Lv4
		/// respectively.
		/// </summary>
		public static readonly Color ColorLv2 = new Color32( 255, 195, 0, 255 );
		public static readonly Color ColorLv3 = new Color32( 255, 125, 125, 255 );
		public static readonly Color ColorLv4 = new Color32( 246, 84, 83, 255 );

		[SerializeField]
		private TextMeshProUGUI	_pcName		=	null;

		[SerializeField]
		private TextMeshProUGUI	_hpValue	=	null;

		[SerializeField]
		private Image			_hpBadge	=	null;

		[SerializeField]
		private Image			_hpGauge	=	null;

		[SerializeField]
		private Image			_hpPlate	=	null;

		[SerializeField]
		private GameObject		_spGroup	=	null;

		[SerializeField]
		private TextMeshProUGUI	_spValue	=	null;

		[SerializeField]
		private Image			_spBadge	=	null;

		[SerializeField]
		private Image			_spGauge	=	null;

		[SerializeField]
		private Image			_spPlate	=	null;

		[SerializeField]
		private Image			_timeGauge	=	null;

		private Animator _timeAnim;

		private string			_lastName		=	"";

		/// <summary>
		/// -1 marks "nothing drawn yet", so the first comparison with real values triggers a
		/// redraw.
		/// </summary>
		private int				_lastHp			=	-1;

		private int				_lastHpMax		=	-1;

		private int				_lastSp			=	-1;

		private int				_lastSpMax		=	-1;

		// メニュー操作中のPC
		[NonSerialized]
		private HumanEntity		_lastHuman		=	null;

		[NonSerialized]
		private CharacterBrainBase		_lastBrain	=	null;

		[NonSerialized]
		private BattleBrainBase	_lastBattleBrain	=	null;

		[NonSerialized]
		private bool			_lastMyTurn		=	false;

		private float base_x;
		private float target_x;

		/// <summary>
		/// Added to the base x while this member holds the action menu: 216 - 50 = 166.
		/// </summary>
		private const float MY_TURN_X_POS = -50;

		// Buffs
		private Dictionary<string, GameObject> _buff_obj_dict;
		/// <summary>
		/// Distinct UI effect names of the current buffs, in the order first found; _buff_draw_idx
		/// indexes into it.
		/// </summary>
		private List<string> _buff_list;
		private GameObject _buff_root;
		private int _buff_draw_idx = -1;
		private float _buff_draw_time = 0f;

		void Awake()
		{
			_buff_root = this.transform.Find("Buff").gameObject;
			_buff_list = new List<string>();
			_buff_obj_dict = new Dictionary<string, GameObject>();
		}

		// Use this for initialization
		void Start ()
		{
			target_x = base_x = gameObject.transform.localPosition.x;

			// Overrides the position read above, so the rest position is 216.
			target_x = base_x = 216.0f;

			if(_timeGauge != null)
				_timeAnim = _timeGauge.gameObject.GetComponent<Animator>();

			if ( _timeAnim != null )
			{
				_timeAnim.SetBool( "AnimOn", false );
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
			Refresh();

		}

		public void SetPartyIndex( int index ) {
			_partyIndex = index;
		}

		/// <summary>
		/// Refresh the buff list on HUD
		/// </summary>
		/// <param name="battleBrain"></param>
		/// <returns>True: Dirty state</returns>
		private bool RefreshBuffList( BattleBrainBase battleBrain )
		{
			bool ret = false;

			// グラフィックあるバフの探索
			List<string> buff_list = new List<string>();
			foreach (BuffEntity entity in battleBrain.Buffs)
			{
				// Buffs with an empty UiEffect have no graphic and are skipped; duplicate names
				// keep only their first position.
				if (entity.UiEffect.Length > 0)
				{
					if (!buff_list.Contains(entity.UiEffect))
						buff_list.Add(entity.UiEffect);
				}
			}

			// 差異のチェック
			if (_buff_list.Count != buff_list.Count)
			{ // カウントが違う
				ret = true;
			}
			else
			{
				// Order matters: the same names in a different order also count as a change.
				for (int i = 0; i < _buff_list.Count; ++i)
				{
					if (_buff_list[i] != buff_list[i])
					{ // 名前が違う
						ret = true;
						break;
					}
				}
			}

			if (ret)
			{
				// A change restarts the rotation at the first buff with a fresh one-second timer.
				_buff_list = buff_list;
				_buff_draw_time = 0;
				_buff_draw_idx = 0;
			}

			return ret;
		}

		private void HideAllBuffParts()
		{
			// Hides only objects already looked up; the dictionary fills lazily as names are
			// shown.
			foreach (KeyValuePair<string, GameObject> pair in _buff_obj_dict)
			{
				if (pair.Value != null)
				{
					pair.Value.SetActive(false);
				}
			}
		}

		/// <summary>
		/// 画面更新
		/// </summary>
        public void Refresh( )
		{
			if ( _partyIndex < 0 )
			{
				return;
			}

            HumanEntity pcData = GameManager.Instance.GetPartyMenber(_partyIndex);

			// 状態
			CharacterBrainBase brain = null;
			BattleBrainBase battleBrain = null;

			bool isMyTurn = false;

			if ( pcData != null ) {

				// 名前
				if ( _lastName != pcData.PublicName )
				{
					if(_pcName.text != pcData.PublicName)
						_pcName.text = pcData.PublicName;

					_lastName = pcData.PublicName;
				}

				// HP
				if ( _lastHp != pcData.Hp || _lastHpMax != pcData.HpMax )
				{
					string strHp = pcData.Hp.ToString();

					if(_hpValue.text != strHp)
						_hpValue.text = strHp;

					_lastHp = pcData.Hp;
					_lastHpMax = pcData.HpMax;
					// For example, 30 of 100 HP gives 0.3, which falls in the 0.4 band and uses
					// ColorLv2. Above 0.4 the name returns to white.
					_hpGauge.fillAmount = pcData.Hp / (float)pcData.HpMax;

					if ( _hpGauge.fillAmount <= 0.0f ) {
						_hpPlate.color = ColorLv4;
						_hpGauge.color = ColorLv4;
						_hpBadge.color = ColorLv4;
						_hpValue.color = ColorLv4;
						_pcName.color = ColorLv4;
					}
					else if ( _hpGauge.fillAmount <= 0.2f ) {
						_hpPlate.color = ColorLv3;
						_hpGauge.color = ColorLv3;
						_hpBadge.color = ColorLv3;
						_hpValue.color = ColorLv3;
						_pcName.color = ColorLv3;
					}
					else if ( _hpGauge.fillAmount <= 0.4f ) {
						_hpPlate.color = ColorLv2;
						_hpGauge.color = ColorLv2;
						_hpBadge.color = ColorLv2;
						_hpValue.color = ColorLv2;
						_pcName.color = ColorLv2;
					}
					else {
						_hpPlate.color = ColorHp;
						_hpGauge.color = ColorHp;
						_hpBadge.color = ColorHp;
						_hpValue.color = ColorHp;
						_pcName.color = ColorName;
					}

				}

				// SP/SPバッジ ※犬は基本三人目以外表示しない
				VehicleEntity vehicle = null;
				// Dogs neither show nor update the SP group here, and vehicle stays null for them.
				if ( pcData.Sex != MmCharacter.Sex.DOG ) {

					// 乗り物
					vehicle = pcData.GetLastVehicle();
					bool isSpEnabled = ( vehicle != null );

					if ( _spGroup != null ) {
						_spGroup.SetActive ( isSpEnabled );
					}

					// SP
					if ( isSpEnabled ) {
						if ( _lastSp != vehicle.Sp || _lastSpMax != vehicle.SpMax )
						{
							string strSp = vehicle.Sp.ToString();
							if(_spValue.text != strSp)
								_spValue.text = strSp;

							_lastSp = vehicle.Sp;
							_lastSpMax = vehicle.SpMax;
							_spGauge.fillAmount = vehicle.Sp / (float)vehicle.SpMax;

							if ( _spGauge.fillAmount <= 0.0f ) {
								_spPlate.color = ColorLv4;
								_spGauge.color = ColorLv4;
								_spBadge.color = ColorLv4;
								_spValue.color = ColorLv4;
							}
							else if ( _spGauge.fillAmount <= 0.2f ) {
								_spPlate.color = ColorLv3;
								_spGauge.color = ColorLv3;
								_spBadge.color = ColorLv3;
								_spValue.color = ColorLv3;
							}
							else if ( _spGauge.fillAmount <= 0.4f ) {
								_spPlate.color = ColorLv2;
								_spGauge.color = ColorLv2;
								_spBadge.color = ColorLv2;
								_spValue.color = ColorLv2;
							}
							else {
								_spPlate.color = ColorSp;
								_spGauge.color = ColorSp;
								_spBadge.color = ColorSp;
								_spValue.color = ColorSp;
							}
						}
					}

				}

				//-- 情報入手 --
				try {

					// 乗り物に乗っているなら
					if ( pcData.IsRiding ) {
						// Reuses the cached brain while it still belongs to the same vehicle or
						// human, avoiding a scene search each frame; otherwise it uses the manager
						// lookup.
						brain = _lastBrain != null && _lastBrain is VehicleBrain && ((VehicleBrain)_lastBrain).GetEntity() == vehicle
							  ? _lastBrain
							  : GameManager.Instance.FindVehicleGameObject( vehicle );
					// 人間なら
					} else {
						brain = _lastBrain != null && _lastBrain is HumanBrain && ((HumanBrain)_lastBrain).GetEntity() == pcData
							  ? _lastBrain
							  : GameManager.Instance.FindHumanGameObject( pcData );
					}

				} catch(System.ArgumentException) {
					// リストにないキャラクターがプレイアブルに指定されている場合
					brain = null;
				}

				// The battle component is fetched again only when the brain has changed. A null
				// brain, as after a failed lookup, empties the wait gauge and skips buffs.
				if ( brain != null ) {
					if ( brain == _lastBrain ) {
						battleBrain = _lastBattleBrain;
					} else {
						battleBrain = brain.GetComponent<BattleBrainBase>();
					}
				} else {
					battleBrain = null;
				}

				if(_timeGauge != null)
				{
					_timeGauge.fillAmount = ( battleBrain != null ) ? battleBrain.WaitAmount : 0.0f;

					if ( _timeAnim != null ) {
						// The gauge animation plays only while the wait gauge is full.
						_timeAnim.SetBool( "AnimOn", _timeGauge.fillAmount >= 1f );
					}

				}

				//----

				if ( battleBrain != null ) {

					// Check the buff list
					bool dirty_state = RefreshBuffList(battleBrain);

					// 表示中のバフのローテーションを決める
					if (!dirty_state && _buff_list.Count > 0)
					{
						_buff_draw_time += TimeManager.RealDeltaTime;
						// Advances one buff per real second and wraps; for example, with 3 buffs
						// the index goes 0, 1, 2, 0. Carrying over the leftover time keeps the
						// pace even when frames are uneven.
						if (_buff_draw_time > 1f)
						{
							_buff_draw_time -= 1f;

							_buff_draw_idx += 1;
							if (_buff_draw_idx >= _buff_list.Count)
							{
								_buff_draw_idx = 0;
							}

							dirty_state = true;
						}
					}

					if (dirty_state)
					{
						this.HideAllBuffParts();

						// 対象が状態を持っている
						if (_buff_list.Count > 0)
						{
							string name = _buff_list[_buff_draw_idx];

							// Looks up the child named after the buff once and caches it. A
							// missing child is not cached, so nothing shows for that buff and the
							// lookup repeats next time.
							if (!_buff_obj_dict.ContainsKey(name))
							{
								Transform child_tr = _buff_root.transform.Find(name);
								if (child_tr != null)
								{ // 特殊状態
									_buff_obj_dict.Add(name, child_tr.gameObject);
								}
							}

							// 表示
							GameObject buff_obj;
							if (_buff_obj_dict.TryGetValue(name, out buff_obj) && buff_obj != null)
							{
								buff_obj.SetActive(true);
							}
						}
					}
				}

				// 自分のターンかどうか
				isMyTurn = CharacterBrainBase.ActionMenuHolder != null
					&& brain == CharacterBrainBase.ActionMenuHolder;

				// ターンの切り替わり
				if ( isMyTurn != _lastMyTurn ) {

					// Resets the scale and retargets only on the frame the turn state flips, so
					// the turn sound plays once per turn start.
					gameObject.transform.localScale = Vector3.one;

					// 自分のターン -> 押し出し位置へ
					if ( isMyTurn ) {
						AkSoundEngine.PostEvent("Play_PC_Turn", CamController.Instance.Camera.gameObject);

						target_x = base_x + MY_TURN_X_POS;
					}
					else {
						target_x = base_x;
					}
				}

				// 押し込む動き
				var pos = gameObject.transform.localPosition;
				// Halves the remaining distance each frame; for example, from 216 toward 166 it
				// goes 191, 178.5, 172.25.
				pos.x += ( target_x - pos.x ) / 2f;
				gameObject.transform.localPosition = pos;

			}

			// When pcData is null these become null and false, so the next lookup cannot reuse an
			// old brain.
			_lastHuman = pcData;
			_lastBrain = brain;
			_lastBattleBrain = battleBrain;
			_lastMyTurn = isMyTurn;
		}
	}
}
