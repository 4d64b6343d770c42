/*
 * Runs the party boarding menu, where members get on or off their vehicles one by one or all at
 * once, or take another member's vehicle. Open builds the menu from a prefab and Init picks the
 * starting cursor. The focus handlers then set the button guide for whatever is under the cursor,
 * and the decide handlers change the party's HumanEntity objects and set isChanged. The
 * per-character list keeps the picked character in _selectPartyChara and the vehicle rows in
 * _currenVehicletList, so Decide can map a row index back to an action. Closing goes through
 * OnDecision or OnCancel_Common into HideMenu, which fades out and invokes the callback given to
 * Open.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Map;
using Pritavex.UI.MainMenu;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Pritavex.UI
{
	// 乗降メニュー
	public class BoardingMenu : MenuBase
	{
		// ボタンガイドメッセージ
		private enum ButtonGuideMessage
		{
			/// <summary>
			/// Keys into _buttonGuideDictionary, which the constructor fills; GET_ON and GET_OFF
			/// use the same text ids as the list labels LIST_GET_ON and LIST_GET_OFF.
			/// </summary>
			DECISION = 0,	// 決定
			RETURN,			// 戻る
			GET_ON,			// ライドする
			GET_OFF      ,	// ライドをやめる
		}

		// メッセージタイプ
		private enum MessageType
		{
			/// <summary>
			/// Keys into _createMessageDictionary: LIST_GET_ON and LIST_GET_OFF label the first row
			/// of the ride list, and the rest are caution dialog texts.
			/// </summary>
			LIST_COUNT_ZERO = 0,               // リストが0件の場合
			LIST_GET_ON,                       // リストのライドする
			LIST_GET_OFF,                      // リストのライドを解除する
			GETON_SINGLE_DISTANT_VEHICLE,      // 単体ライド時に遠い車だった場合
			GETON_SINGLE_BROKEN_VEHICLE,       // 単体ライド時に壊れている車だった場合
			GETON_ALL,                         // 全体ライド時に乗れない車があった場合
		}

		// ボタンガイドの状態
		private enum ButtonGuideType
		{
			/// <summary>
			/// Each value matches one case in SetButtonGuide; every CANCEL_ value shows Return in
			/// slot 0, and NONE hides all six slots.
			/// </summary>
			CANCEL_ONLY = 0,  // 戻るのみ
			CANCEL_DECISION,  // 戻る	決定
			CANCEL_GETON,	  // 戻る	ライドする
			CANCEL_GETOFF,	  // 戻る	ライドをやめる
			NONE,			  // なし
		}

		// ゲームインスタンス
		private static BoardingMenu _instance;
		/// <summary>Set by Open; runs once the menu has closed.</summary>
		private UnityAction onDecision;

		// カーソルオブジェクト
		[SerializeField]
		private MenuCursorTarget _getOnCursorTarget;
		// カーソルオブジェクト
		[SerializeField]
		private MenuCursorTarget _getOffCursorTarget;
		// カーソルオブジェクト
		[SerializeField]
		private MenuCursorTarget _decisionCursorTarget;
		// ステータスメニュー
		[SerializeField]
		private StatusMenu _statusMenu;
		// 選択中パーティメンバー
		private PartyCharaStatus _selectPartyChara;
		// 保持している最新の車配列
		private IReadOnlyList<VehicleEntity> _currenVehicletList;
		// 共通ダイアログ
		private CommonDialog _commonDialogComponent;
		// ダイアログ用のバックアップカーソルターゲット
		private MenuCursorTarget backupCursorTarget;
		// 乗降状態が変更されたか
		private bool isChanged;
		// 車の乗り換えが行われたか
		private bool isChengeVehicle;
		// メッセージ格納ディクショナリー
		private Dictionary<MessageType, string> _createMessageDictionary;

		// ボタンガイドの内容
		[SerializeField]
		private ButtonGuide _buttonGuide;
		// 現在指定されているボタンガイドの状態
		private ButtonGuideType _currentButtonGuideType;
		// ボタンガイドメッセージ格納ディクショナリー
		private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary;

		// オープン
		public static BoardingMenu Open( Transform root, UnityAction callback = null )
		{
			// Input stays locked while the menu is built and is unlocked only at the end, so no
			// cursor input reaches a half-initialised menu; the instance is also kept in _instance
			// until OnDestroy clears it.
			Singleton<MenuCursor>.Instance.LockUserInput();

			// The prefab is parented under root; state INIT and alpha 0 keep the menu unseen until
			// Init runs MenuIn.
			_instance = UnityEngine.Object.Instantiate( Resources.Load<GameObject>( "BoardingMenu" ), root ).GetComponent<BoardingMenu>();
			_instance._state = MenuState.INIT;
			_instance._canvasGroup.alpha = 0;
			_instance._menuRoot          = root;
			// HideMenu invokes this after MenuOut finishes, on both the confirm and the cancel
			// path.
			_instance.onDecision         = callback;	// メニューを閉じた時のコールバック
			_instance.Init();

			// Player camera control stays locked while the menu is open; MenuEnd unlocks it again.
			Singleton<CamController>.Instance.LockPlayerControl();

			Singleton<MenuCursor>.Instance.UnlockUserInput();
			return _instance;
		}

		/// <summary>
		/// Redraws the six guide slots only when the type changes, so moving focus between elements
		/// that need the same guide costs nothing; when an action is shown, slot 1 holds it with
		/// the TYPE_A icon and slot 0 holds Return with TYPE_B.
		/// </summary>
		private void SetButtonGuide( ButtonGuideType type )
		{
			// The field starts at CANCEL_ONLY, the enum's zero value, so a first request for
			// CANCEL_ONLY would draw nothing; Init's NONE call gives a drawn starting state.
			if ( _currentButtonGuideType == type ) { return; }
			_currentButtonGuideType = type;

			switch ( _currentButtonGuideType )
			{
				case ButtonGuideType.CANCEL_ONLY:
					_buttonGuide.InitializeElement( 0, true, _buttonGuideDictionary[ ButtonGuideMessage.RETURN ], UiUtils.IconType.TYPE_B, false, false );
					_buttonGuide.InitializeElement( 1, false, "", "", false );
					_buttonGuide.InitializeElement( 2, false, "", "", false );
					_buttonGuide.InitializeElement( 3, false, "", "", false );
					_buttonGuide.InitializeElement( 4, false, "", "", false );
					_buttonGuide.InitializeElement( 5, false, "", "", false );
					break;
				case ButtonGuideType.CANCEL_DECISION:
					_buttonGuide.InitializeElement( 0, true,  _buttonGuideDictionary[ ButtonGuideMessage.RETURN ],   UiUtils.IconType.TYPE_B, false, false );
					_buttonGuide.InitializeElement( 1, true,  _buttonGuideDictionary[ ButtonGuideMessage.DECISION ], UiUtils.IconType.TYPE_A, false, false );
					_buttonGuide.InitializeElement( 2, false, "", "", false );
					_buttonGuide.InitializeElement( 3, false, "", "", false );
					_buttonGuide.InitializeElement( 4, false, "", "", false );
					_buttonGuide.InitializeElement( 5, false, "", "", false );
					break;
				case ButtonGuideType.CANCEL_GETON:
					_buttonGuide.InitializeElement( 0, true, _buttonGuideDictionary[ ButtonGuideMessage.RETURN ], UiUtils.IconType.TYPE_B, false, false );
					_buttonGuide.InitializeElement( 1, true, _buttonGuideDictionary[ ButtonGuideMessage.GET_ON ], UiUtils.IconType.TYPE_A, false, false );
					_buttonGuide.InitializeElement( 2, false, "", "", false );
					_buttonGuide.InitializeElement( 3, false, "", "", false );
					_buttonGuide.InitializeElement( 4, false, "", "", false );
					_buttonGuide.InitializeElement( 5, false, "", "", false );
					break;
				case ButtonGuideType.CANCEL_GETOFF:
					_buttonGuide.InitializeElement( 0, true, _buttonGuideDictionary[ ButtonGuideMessage.RETURN ], UiUtils.IconType.TYPE_B, false, false );
					_buttonGuide.InitializeElement( 1, true, _buttonGuideDictionary[ ButtonGuideMessage.GET_OFF ], UiUtils.IconType.TYPE_A, false, false );
					_buttonGuide.InitializeElement( 2, false, "", "", false );
					_buttonGuide.InitializeElement( 3, false, "", "", false );
					_buttonGuide.InitializeElement( 4, false, "", "", false );
					_buttonGuide.InitializeElement( 5, false, "", "", false );
					break;
				case ButtonGuideType.NONE:
					_buttonGuide.InitializeElement( 0, false, "", "", false );
					_buttonGuide.InitializeElement( 1, false, "", "", false );
					_buttonGuide.InitializeElement( 2, false, "", "", false );
					_buttonGuide.InitializeElement( 3, false, "", "", false );
					_buttonGuide.InitializeElement( 4, false, "", "", false );
					_buttonGuide.InitializeElement( 5, false, "", "", false );
					break;
				default:
					break;
			}
		}

		// 初期化
		private void Init()
		{
			// All guide slots stay hidden until a focus handler picks the guide for the focused
			// element.
			SetButtonGuide( ButtonGuideType.NONE );
			_statusMenu.SetRender3DPos( Const.UI_RENDER3D_POS_BOARDING );
			_statusMenu.RefreshPartyMembers( false );
			isChanged = false;
			isChengeVehicle = false;

			MenuIn();
			// When a cursor target is already current, MoveInto is used, which pairs with the
			// MoveBack in HideMenu; with no current target, ResetCurrent sets the default
			// directly.
			if ( Singleton<MenuCursor>.Instance.Current )
			{
				Singleton<MenuCursor>.Instance.MoveInto( GetDefaultCursor() );
			}
			else
			{
				Singleton<MenuCursor>.Instance.ResetCurrent( GetDefaultCursor() );
			}

			_state = MenuState.OPERATION;
		}

		private void CameraRefresh()
		{
			// Called only from OnDecision, when the leader changed or a vehicle was swapped.
			FieldController.Instance.ResetToDefaultCamera();
		}

		/// <summary>
		/// Each call here has a counterpart in MenuEnd (hide and release the tab, push and pop the
		/// listener, show and hide the 3D models), so the two must stay paired.
		/// </summary>
		public override void MenuStart()
		{
			// フィールドとの切り替え
			Singleton<UiTabManager>.Instance.RequestHideTab();
			// リスト操作をBCキー以外で行う際、リスナーの登録を行う（ここでは何もしない）
			Singleton<UiTabManager>.Instance.PushButtonDownLRInListener( () => { }, () => { } );
			// 3Dモデルの表示を有効にする
			Singleton<LightControllerForUI3DModels>.Instance.ShowRequest();
			// メニュー操作時のカーソル移動音自動再生を有効化
			Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay( true );
		}

		/// <summary>
		/// Besides undoing MenuStart, this releases the camera lock taken in Open and destroys the
		/// menu object, which runs OnDestroy.
		/// </summary>
		public override void MenuEnd()
		{
			// フィールドとの切り替えを有効化
			Singleton<UiTabManager>.Instance.ReleasetHideTab();
			// リスナー解除
			Singleton<UiTabManager>.Instance.PopButtonDownLRInListenerForLast();
			// 3Dモデルの表示を終了する
			Singleton<LightControllerForUI3DModels>.Instance.HideRequest();

			Singleton<CamController>.Instance.UnlockPlayerControl();
			Destroy( gameObject );
		}

		protected override void OnDestroy()
		{
			// Unity's overloaded bool test treats a destroyed object as false; clearing the static
			// reference drops the menu from _instance.
			if ( _instance )
			{
				_instance = null;
			}
		}

		protected override IEnumerator HideMenu()
		{
			// Input is locked through the fade-out so nothing can be picked mid-animation; the
			// callback runs before the cursor moves back.
			Singleton<MenuCursor>.Instance.LockUserInput();
			yield return StartCoroutine( MenuOut( null ) );

			onDecision?.Invoke();
			Singleton<MenuCursor>.Instance.MoveBack();
			Singleton<MenuCursor>.Instance.UnlockUserInput();
		}

		public void OnMoveInto_Common( MenuCursorTarget target )
		{
			// The current target is defocused explicitly before MoveInto, so its OnDefocus
			// handlers run before the new target takes focus.
			Singleton<MenuCursor>.Instance.Current.OnDefocus.Invoke( Singleton<MenuCursor>.Instance.Current );
			Singleton<MenuCursor>.Instance.MoveInto( target );
		}

		public void OnForcus_Common( SelectableElement element )
		{
			element.ReplaceFocus();
		}

		public void OnForcus_Common( PartyCharaStatus charaStatus )
		{
			// An empty party slot offers only Return; otherwise the guide offers getting off when
			// the character is riding and getting on when not.
			if ( charaStatus.HumanEntity == null )
			{
				SetButtonGuide( ButtonGuideType.CANCEL_ONLY );
			}
			else
			{
				if ( charaStatus.HumanEntity.IsRiding )
				{
					SetButtonGuide( ButtonGuideType.CANCEL_GETOFF );
				}
				else
				{
					SetButtonGuide( ButtonGuideType.CANCEL_GETON );
				}
			}
			charaStatus.OnFocusHuman();
			charaStatus.OnFocusVehicle();
		}

		public void OnDeforcus_Common( PartyCharaStatus charaStatus )
		{
			charaStatus.OnDefocusHuman();
			charaStatus.OnDefocusVehicle();
		}

		public void OnForcus_GetOn( Animator animator )
		{
			// The animator's Type integer is 1 for get on, 2 for get off, and OnDeforcus_GetOnOff
			// resets it to 0.
			animator.SetInteger( "Type", 1 );
			SetButtonGuide( ButtonGuideType.CANCEL_DECISION );
		}

		public void OnForcus_GetOff( Animator animator )
		{
			animator.SetInteger( "Type", 2 );
			SetButtonGuide( ButtonGuideType.CANCEL_DECISION );
		}

		public void OnDeforcus_GetOnOff( Animator animator )
		{
			animator.SetInteger( "Type", 0 );
		}

		public void OnDefocus_Common( SelectableElement element )
		{
			element.ReplaceDefocus();
		}

		public void OnDecide_Vehicle( PartyCharaStatus charaStatus )
		{
			// Stored for Decide and the ride handlers, which all act on this character after the
			// list closes.
			_selectPartyChara = charaStatus;

			if ( _selectPartyChara.HumanEntity == null )
			{
				// An empty slot has no vehicle to list, so the focus stays where it is.
				return;
			}

			List<VehicleEntity> hasVehicleList = new List<VehicleEntity>();

			foreach ( HumanEntity member in Singleton<GameManager>.Instance.GetAllPartyMembers() )
			{
				// 自身以外
				if ( _selectPartyChara.HumanEntity.EntityId != member.EntityId )
				{
					// 所有車
					VehicleEntity vehicle = member.GetLastVehicle();
					// Members without a vehicle add no row; the vehicles keep party order, which
					// is the row order after the optional first row.
					if ( vehicle != null )
					{
						// 所有車に登録
						hasVehicleList.Add( vehicle );
					}
				}
			}

			// 降りる以外の項目
			List<ListControllerParameterBase> controllerParameterList = new List<ListControllerParameterBase>();

			// 所有車が存在する場合
			if ( charaStatus.HumanEntity.GetLastVehicle() != null && charaStatus.HumanEntity.Hp > 0 )
			{
				// The ride toggle row is added only when the character owns a vehicle and has Hp
				// above 0; Decide must shift indices to match when it is left out.
				ListControllerParameterBase communicateParameter = new ListControllerParameterBase();
				communicateParameter.Initialize(
					ListController.FactorType.NAME_ONLY,
					charaStatus.HumanEntity.IsRiding ? _createMessageDictionary[ MessageType.LIST_GET_OFF ] : _createMessageDictionary[ MessageType.LIST_GET_ON ], // 降りる/乗る
					false,
					-1,
					-1,
					0,
					false,
					false
				);
				controllerParameterList.Add( communicateParameter );
			}

			// 対象以外の所有車を追加
			foreach ( VehicleEntity vehicle in hasVehicleList )
			{
				ListControllerParameterBase entityParameter = new ListControllerParameterBase();
				entityParameter.Initialize(
					ListController.FactorType.NAME_ONLY,
					vehicle.VehicleName, // 車の名前
					false,
					-1,
					-1,
					0,
					false,
					false
				);
				controllerParameterList.Add( entityParameter );
			}

			// 表示する項目が存在する場合
			if ( controllerParameterList.Count > 0 )
			{
				// MoveHistoryPush pairs with the MoveHistoryPop in OnCancel_RideWindow, which
				// every exit from this list calls.
				Singleton<MenuCursor>.Instance.MoveInto( charaStatus.ListControllerBoarding.gameObject.GetComponent<MenuCursorTarget>() );
				Singleton<MenuCursor>.Instance.MoveHistoryPush();

				// Kept so Decide can turn a row index back into a vehicle.
				_currenVehicletList = hasVehicleList;
				charaStatus.ListControllerBoarding.SetMode( ListController.Mode.MAIN_MENU, false );
				// Decide and Cancel receive the picked row index. Example: a character with a
				// vehicle and Hp above 0, plus two other owners, gets three rows; row 0 toggles
				// riding and rows 1 and 2 map to _currenVehicletList[0] and [1].
				charaStatus.ListControllerBoarding.Initialize( controllerParameterList, 0, 
					controllerParameterList.Count, Decide, Cancel, null, null, null, null );
				charaStatus.ListControllerBoarding.SetActive( true );
				charaStatus.PopUpBoardingAnimator.SetTrigger( "MenuIn" );
				return;
			}

			// 表示する項目が存在しない場合
			backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
			_commonDialogComponent = UiUtils.InstantiateCommonDialog( gameObject );
			_commonDialogComponent.OpenCaution( "タイトル", _createMessageDictionary[ MessageType.LIST_COUNT_ZERO ], CallBackDialog_Common );	// 表示する車がありません
		}

		public void OnDecide_GetOn()
		{
			// Boards every member who has a vehicle and is not riding, unless their Hp is 0 or
			// less, their vehicle is LARGE_BROKEN, or they cannot ride; such members go into one
			// caution. Example: three owners, one at 0 Hp, gives two boarded and one name in the
			// dialog.
			IReadOnlyList<HumanEntity> members = Singleton<GameManager>.Instance.GetAllPartyMembers();
			// 乗れない車のメンバー
			List<HumanEntity> noRideMembers = new List<HumanEntity>();
			foreach ( HumanEntity member in members )
			{
				VehicleEntity lastVehicle = member.GetLastVehicle();
				if ( lastVehicle != null )
				{
					// ライドできない場合
					if ( member.Hp <= 0 ||
						 lastVehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN ||
						 ( !member.CanRide && !member.IsRiding ) )
					{
						// 乗れないメンバーに登録
						noRideMembers.Add( member );
						// Members already riding pass the same checks, so a rider at 0 Hp or in a
						// badly broken vehicle is listed too, though nobody is taken off.
						continue;
					}

					// ライドしていない場合
					if ( !member.IsRiding )
					{
						if ( lastVehicle != null )
						{
							// キャラにライドする
							member.IntoVehicle( lastVehicle.EntityId, false );
							// Once set, this makes OnCancel_Common close through OnDecision, so
							// the leader and camera are rechecked.
							isChanged = true;
						}
					}
				}
			}

			if ( isChanged )
			{
				// アイコン更新
				_statusMenu.IconRefresh();
			}

			// The cursor moves to the decision target whether or not anyone failed to board.
			Singleton<MenuCursor>.Instance.Move( _decisionCursorTarget );

			if ( noRideMembers.Count > 0 )
			{
				// メッセージの合成
				var msg = string.Empty;
				foreach ( HumanEntity member in noRideMembers )
				{
					// Each failed member's name goes on its own line in orange, followed by the
					// GETON_ALL sentence.
					msg += $"{TextUtils.InsertColorTag( member.PublicName, UiUtils.ColorType.ORANGE )}\n";
				}
				msg += _createMessageDictionary[ MessageType.GETON_ALL ];

				backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
				_commonDialogComponent = UiUtils.InstantiateCommonDialog( gameObject );
				_commonDialogComponent.OpenCaution( "タイトル", msg, CallBackDialog_Common );
			}
		}

		public void OnDecide_GetOff()
		{
			// Takes every riding member off with no conditions; isChanged is set only if someone
			// was riding.
			foreach ( HumanEntity member in Singleton<GameManager>.Instance.GetAllPartyMembers() )
			{
				if ( member.IsRiding )
				{
					member.OutVehicle();
					isChanged = true;
				}
			}
			if ( isChanged )
			{
				// アイコン更新
				_statusMenu.IconRefresh();
			}

			Singleton<MenuCursor>.Instance.Move( _decisionCursorTarget );
		}

		private void OnDecide_RideWindow_Ride()
		{
			bool retbool = false;
			// A rider is simply taken off. Otherwise boarding is refused with a caution for a
			// LARGE_BROKEN vehicle first and then for CanRide being false, so a vehicle that is
			// both broken and far away reports broken.
			if ( _selectPartyChara.HumanEntity.IsRiding )
			{
				_selectPartyChara.HumanEntity.OutVehicle();
				isChanged = true;
			}
			else
			{
				VehicleEntity lastVehicle = _selectPartyChara.HumanEntity.GetLastVehicle();
				if ( lastVehicle != null )
				{
					// 操作対象が車ライドできないとき
					if ( lastVehicle.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN )
					{
						backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
						_commonDialogComponent = UiUtils.InstantiateCommonDialog( gameObject );
						// 大破した車に乗ることはできません
						_commonDialogComponent.OpenCaution( "タイトル", _createMessageDictionary[ MessageType.GETON_SINGLE_BROKEN_VEHICLE ], CallBackDialog_Common );
						retbool = true;
					}
					else if ( !_selectPartyChara.HumanEntity.CanRide )
					{
						backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
						_commonDialogComponent = UiUtils.InstantiateCommonDialog( gameObject );
						// 遠すぎる
						_commonDialogComponent.OpenCaution( "タイトル", _createMessageDictionary[ MessageType.GETON_SINGLE_DISTANT_VEHICLE ], CallBackDialog_Common );
						retbool = true;
					}
					else
					{
						// キャラにライドする
						_selectPartyChara.HumanEntity.IntoVehicle( lastVehicle.EntityId, false );
						isChanged = true;
					}
				}
			}
			// When a caution was opened, the list stays open behind it and icons are not
			// refreshed; otherwise icons refresh and the list closes.
			if ( !retbool )
			{
				// アイコン更新
				_statusMenu.IconRefresh();
				OnCancel_RideWindow();
			}
		}

		// 結果は成功か失敗使い分け
		private void OnDecide_RideWindow_Change( VehicleEntity entity )
		{
			// The list closes whether or not the swap went through; on success the party list is
			// rebuilt and both flags are set, so confirming later also refreshes the camera.
			if ( RideVehicle_Change( entity ) )
			{
				// パーティメンバー一覧の更新
				_statusMenu.RefreshPartyMembers( false );

				isChanged = true;
				isChengeVehicle = true;
			}

			OnCancel_RideWindow();
		}

		//　所有者が変わる場合、変更できるキャラを持っていない限り車に乗っている状態にはならない

		private bool RideVehicle_Change( VehicleEntity entity )
		{
			// A null vehicle changes nothing and reports failure.
			if ( entity == null )
			{
				return false;
			}

			// 車リストから決定した場合
			bool retIsRide = false;
			bool retIsOwnerRide = false;
			// The owner of the chosen vehicle is found before anything changes.
			HumanEntity owner = Singleton<GameManager>.Instance.FindVehicleGetOwner( entity.EntityId );
			VehicleEntity member_lastvehicle = _selectPartyChara.HumanEntity.GetLastVehicle();
			VehicleEntity owner_lastvehicle = owner.GetLastVehicle();

			// The character and the owner are taken off first, and retIsRide and retIsOwnerRide
			// record who was riding, so only those two can be put back afterwards.
			if ( _selectPartyChara.HumanEntity.IsRiding )
			{
				// ライドしているか
				retIsRide = true;
				// キャラを車から降ろす
				_selectPartyChara.HumanEntity.OutVehicle();
			}
			if ( owner != null && owner.IsRiding )
			{
				// 変更対象の車がライドしているか
				retIsOwnerRide = true;
				// 所有者を車から降ろす
				owner.OutVehicle();
			}

			// キャラと車を紐づける
			_selectPartyChara.HumanEntity.ChangeVehicleAssociation( entity.EntityId );

			// Read again after ChangeVehicleAssociation, since the swap can change which vehicle
			// each of them holds.
			member_lastvehicle = _selectPartyChara.HumanEntity.GetLastVehicle();
			owner_lastvehicle = owner.GetLastVehicle();


			// The character rides again only if they rode before, the new vehicle is not
			// LARGE_BROKEN, CanRide is true and Hp is above 0; otherwise they stay off.
			if ( retIsRide && member_lastvehicle != null &&	// 所有者が持っている車が取れるか
				 member_lastvehicle.RequestDamagedCondition () != BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN && // 大破していないか
				 _selectPartyChara.HumanEntity.CanRide == true && _selectPartyChara.HumanEntity.Hp > 0		// ライドできるか
			)
			{
				// キャラにライドする
				_selectPartyChara.HumanEntity.IntoVehicle( member_lastvehicle.EntityId, false );
			}

			// The owner gets the same checks, split over two conditions.
			if ( retIsOwnerRide && owner_lastvehicle != null && // 変更対象が所有している車が取れるか
				 owner_lastvehicle.RequestDamagedCondition() != BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN )	// 大破していないか
			{
				if ( owner.CanRide == true && owner.Hp > 0 )	// ライドできるか
				{
					// 車にライドする
					owner.IntoVehicle( owner_lastvehicle.EntityId, false );
				}
			}
			// Any non-null vehicle counts as success, even when neither person rides again.
			return true;
		}

		public void OnDecision()
		{
			// 先頭変更：先頭プレイヤーのインデックスを変更
			int currentLeader = Singleton<GameManager>.Instance.GetLeaderIndex();
			// AutoUpdateLeader returns the new leader index, which is compared with the index read
			// just before; either a change or a vehicle swap resets the camera.
			int newLeaderId = Singleton<GameManager>.Instance.AutoUpdateLeader( -1, false );
			if ( currentLeader != newLeaderId || isChengeVehicle )
			{
				// カメラのリフレッシュ
				CameraRefresh();
			}
			StartCoroutine( HideMenu() );
		}

		public void OnCancel_Common()
		{
			// With any boarding change, cancel goes through OnDecision so leader and camera are
			// rechecked; otherwise the menu just closes.
			if ( isChanged )
			{
				OnDecision();
				return;
			}
			StartCoroutine( HideMenu() );
		}

		public void OnCancel_MoveBack()
		{
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		private void OnCancel_RideWindow()
		{
			// Plays the popup's out animation, pops the history pushed in OnDecide_Vehicle and
			// moves the cursor back to the character.
			_selectPartyChara.PopUpBoardingAnimator.SetTrigger( MenuDefines.MenuOutAnimationName );
			Singleton<MenuCursor>.Instance.MoveHistoryPop();
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		private void Decide( int id )
		{
			// 所有車がある場合
			if ( _selectPartyChara.HumanEntity.GetLastVehicle() != null )
			{
				// When the character owns a vehicle but has 0 Hp or less, OnDecide_Vehicle left
				// out the toggle row, so the index shifts by one. Example: at 0 Hp, row 0 becomes
				// id 1 and maps to _currenVehicletList[0].
				if ( _selectPartyChara.HumanEntity.Hp <= 0 )
				{
					id++;
				}

				// 1数字。つまり、キャラの乗降
				if ( id == 0 )
				{
					OnDecide_RideWindow_Ride();
				}
				else
				{
					// 乗り換え：リストの先頭にキャラの乗降が表示されるので、その一個後ろの要素を渡すことで区別している
					OnDecide_RideWindow_Change( _currenVehicletList[id - 1] );

				}
			}
			else
			{
				// 所有車：乗り換え
				OnDecide_RideWindow_Change( _currenVehicletList[id] );
			}
		}

		private void Cancel( int id )
		{
			OnCancel_RideWindow();
		}

		private void CallBackDialog_Common()
		{
			// Restores the cursor saved before the dialog opened and clears the saved target.
			Singleton<MenuCursor>.Instance.Move( backupCursorTarget );
			backupCursorTarget = null;
		}

		private MenuCursorTarget GetDefaultCursor()
		{
			// The cursor starts on get on if any member has a vehicle and is not riding; for
			// example, when every owner is already riding, it starts on get off.
			MenuCursorTarget retval = _getOffCursorTarget;

			foreach (HumanEntity member in Singleton<GameManager>.Instance.GetAllPartyMembers())
			{
				if (member.GetLastVehicle() != null && !member.IsRiding)
				{
					retval = _getOnCursorTarget;
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Both dictionaries are filled at construction with every key of their enums, so the
		/// lookups elsewhere always find an entry; the GET_ON and GET_OFF guide labels reuse the
		/// list label texts.
		/// </summary>
		public BoardingMenu()
		{
			// 乗り物メニューのメッセージ格納
			_createMessageDictionary = new Dictionary<MessageType, string>()
			{
				{ MessageType.LIST_COUNT_ZERO, 	           TextUtils.GetMessage( "ui_F00_00_0010" ) },		// 表示する車がありません
				{ MessageType.LIST_GET_ON, 	               TextUtils.GetMessage( "ui_F00_00_0000" ) },		// ライドする
				{ MessageType.LIST_GET_OFF, 	           TextUtils.GetMessage( "ui_F00_00_0001" ) },		// ライドをやめる
				{ MessageType.GETON_SINGLE_DISTANT_VEHICLE, TextUtils.GetMessage( "ui_F00_00_0011" ) },		// 車が遠すぎる
				{ MessageType.GETON_SINGLE_BROKEN_VEHICLE, TextUtils.GetMessage( "ui_F00_00_0013" ) },		// 大破した車に乗ることはできません
				{ MessageType.GETON_ALL, 		           TextUtils.GetMessage( "ui_F00_00_0016" ) },		// 上記のメンバーは車に乗ることができません
			};
			// ボタンガイドメッセージ格納
			_buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
			{
				{ ButtonGuideMessage.DECISION, 	TextUtils.GetMessage( "ui_000_00_0086" ) },		// 決定する
				{ ButtonGuideMessage.RETURN, 	TextUtils.GetMessage( "ui_000_00_0087" ) },		// キャンセル
				{ ButtonGuideMessage.GET_ON, 	TextUtils.GetMessage( "ui_F00_00_0000" ) },		// ライドする
				{ ButtonGuideMessage.GET_OFF, 	TextUtils.GetMessage( "ui_F00_00_0001" ) },		// ライドをやめる
			};
		}
	}
}
