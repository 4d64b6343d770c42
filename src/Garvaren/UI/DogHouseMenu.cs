/*
 * Runs the dog house menu, which has a root command list and a dog selection list that changes the
 * active player character. The base class drives the lifecycle stages (MenuInitualize, MenuStart,
 * MenuIn and so on), and each stage hands control back through MenuSequenceNext. MenuIn and
 * MenuOut wait for their animations before doing so. MenuStart builds both lists once, and
 * OperationSwitch then picks which list module receives ModuleUpdate each frame and shows or hides
 * the character canvas and status panel. Root command ids depend on the SAMPLE_PLAY_MODE constant,
 * so MakeListRoot and OnDecideRoot must keep the same ordering.
 */
using Rewired;
using Dogs;
using Dogs.Character;
using Dogs.DLC;
using Dogs.Master;
using Dogs.Core;
using Dogs.Item;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System;

namespace Garvaren.UI
{
	public class DogHouseMenu : MenuSequenceBase
	{

		// メニューリストの処理を行っているモジュールのコンポーネント
		[SerializeField]
		MenuListModule _menuListModuleRoot = null;
		[SerializeField]
		MenuListModule _menuListModuleCharacter = null;
		[SerializeField]
		CanvasGroup _canvasCharacter = null;
		[SerializeField, Header("リスト表示位置")]
		MenuListPosition _menuListPosition = null;

		// メニューにおいてのアニメーションを行うアニメーターのコンポーネント
		[SerializeField, Header("メニューイン・アウトアニメーション")]
		Animator _animator = null;

		// 現在の最重要プレイヤーキャラクターの各種ステータス表示に
		// 必要となるテキスト
		[SerializeField, Header("ステータス親")]
		CanvasGroup _canvasStatus = null;
		[SerializeField, Header("ステータス:名前")]
		MenuText _statusName = null;
		[SerializeField, Header("ステータス:Level")]
		MenuText _statusLevel = null;
		[SerializeField, Header("ステータス:HP")]
		MenuText _statusHp = null;
		[SerializeField, Header("ステータス:武器C")]
		MenuText _statusAttackC = null;
		[SerializeField, Header("ステータス:武器L")]
		MenuText _statusAttackL = null;
		[SerializeField, Header("ステータス:武器R")]
		MenuText _statusAttackR = null;
		[SerializeField, Header("ステータス:説明")]
		MenuText _statusDescription = null;

		[SerializeField, Header("犬立ち絵")]
		List<Image> _imagesDog = null;
		[SerializeField, Header("犬立ち絵黒オチ")]
		List<Image> _imagesDogBlack = null;

		[SerializeField, Header("犬切替時背景")]
		GameObject _backGroundListCharacter = null;

		[SerializeField, Header("ロードアイコン")]
		SavingIcon		_loadingIcon = null;

		// 自身の処理状態を示す列挙型
		enum OperationType
		{
			ROOT,
			CHARACTER_SELECT,
		}

		// 現在表示している最重要プレイヤーキャラクターのモデルデータ
		List<CharacterEntity> _selectableCharacterEntities = new List<CharacterEntity>();

		// 編集系のメニューアイテムリスト内での処理を行っているモジュールのクラスのインスタンス
		MenuListModule _activeListModule = null;

		// キャラの一覧
		IReadOnlyList<CharacterEntity> _allCharacterEntities = null;
		/// <summary>
		/// 初期化
		/// </summary>
		void Initialize()
		{
			// DLC犬を制限するため、メニューで事前にロードしておく
			_selectDogIndex = 0;
			MenuManager.Instance.AddDlcChacacter();

			_allCharacterEntities = Dogs.Core.GameManager.GetAllCharacterEntities();

			// The lists are built before the background images are set. OperationSwitch runs last,
			// so the ROOT state is applied to modules that are already initialized.
			MakeListRoot();

			MakeListCharacter();

			SetVisibleBgDogs();

			UpdateSelectionColorBgDogs();

			// 各要素の初期化処理が終了したため、自身の処理状態をROOT操作へ変更する
			OperationSwitch(OperationType.ROOT);

		}

		/// <summary>
		/// Builds the command names in display order: equip, then dog view only when
		/// SAMPLE_PLAY_MODE is 0, then item box, then dog select only when more than one character
		/// entity exists. Example: with sample mode 0 and three dogs the ids are 0 equip, 1 dog
		/// view, 2 items, 3 dog select. With a nonzero sample mode they are 0 equip, 1 items, 2 dog
		/// select.
		/// </summary>
		void MakeListRoot()
		{

			// コマンドの名前決定
			var nameList = new List<string>
			{
				UiUtils.GetTextMessageMaster ("EQUIP_MENU_TITLE"),
			};
			var sampleP = Dogs.Core.Const.GetInt("SAMPLE_PLAY_MODE");
			var isEarlyAccess = Dogs.Core.Const.GetInt("EARLY_ACCESS_MODE");
			if( sampleP == 0 )
			{
				nameList.Add( UiUtils.GetTextMessageMaster ("DOG_VIEW_MENU_TITLE") );
			}
			nameList.Add( UiUtils.GetTextMessageMaster ("ITEM_MENU_TITLE") );
			if( GameManager.GetAllCharacterEntities().Count > 1 )
			{
				nameList.Add( UiUtils.GetTextMessageMaster( "CAMP_DOG_HOUSE_CMD_0" ) );
			}

			var listParameterList = new List<MenuListModuleParameterBase>();

			// コマンドリストの作成
			for( var i = 0; i < nameList.Count; i++ )
			{
				var listParameter = new MenuListModuleParameterBase();

				// メニューリストパラメータの初期化
				listParameter.SetName( nameList[i] );

				listParameter.cancelCallback = new MenuListModuleParameterBase.Callback(OnCancelRoot);
				listParameter.decideCallback = new MenuListModuleParameterBase.Callback(OnDecideRoot);

				//DLC犬ステップ回避Newフラグ
				if( sampleP == 0 && i == 1 )
				{
					// Index 1 is the dog view row only when sample mode is 0. It gets the new
					// marker if any decoration value reports new, and the break stops the marker
					// being added more than once.
					foreach (MenuManager.DogViewDecoration dogViewDecorationEnum in Enum.GetValues(typeof(MenuManager.DogViewDecoration)))
					{
						if (MenuManager.Instance.IsDogViewDecorationNew(dogViewDecorationEnum))
						{
							listParameter.extensionText.Add( QuestMenuListFactor._newKey );
							break;
						}
					}
				}
				// メニューリストの追加
				listParameterList.Add( listParameter );
			}

			// リストの初期化
			_menuListModuleRoot.SetMenuID( MenuManager.MenuID.DOG_HOUSE );
			_menuListModuleRoot.Initialize( listParameterList, nameList.Count, true );
		}

		/// <summary>
		/// Builds the dog selection rows and fills _selectableCharacterEntities in step with them.
		/// Row id n always refers to entity n in that list.
		/// </summary>
		void MakeListCharacter()
		{
			var listParameterList = new List<MenuListModuleParameterBase>();

			_selectableCharacterEntities.Clear();

			// The outer loop walks the master character list, so the rows follow master order
			// rather than the order of _allCharacterEntities. Only master entries whose Selectable
			// is 1 contribute, and each adds at most one owned entity with the same id.
			List<CharacterEntity> FilteredDogCharacter = new List<CharacterEntity>();
			FilteredDogCharacter.Clear();
			// IDで比較する
			foreach (MmCharacter.Param id in MasterManager.Characters.List) 
			{
				foreach (CharacterEntity characterEntity in _allCharacterEntities)
				{
					if (id.PcId == characterEntity.CharacterId)
					{
						if (id.Selectable == 1)
						{
							// CharacterIDが一致したらidを追加
							FilteredDogCharacter.Add(characterEntity);
							break;
						}
					}
				}
			}

			// メニューリストパラメータの作成
			for( var i = 0; i < FilteredDogCharacter.Count; i++)
			{
				var listParameter = new MenuListModuleParameterBase();

				// メニューリストパラメータの初期化
				listParameter.SetName(UiUtils.GetCharacterName(FilteredDogCharacter[i].CharacterId) );
				listParameter.focusCallback = new MenuListModuleParameterBase.Callback(OnFocusCharacter);
				listParameter.cancelCallback = new MenuListModuleParameterBase.Callback(OnCancelCharacter);
				listParameter.decideCallback = new MenuListModuleParameterBase.Callback(OnDecideCharacter);

				// A dog that needs a DLC flag is listed only when DLCManager reports that flag
				// enabled. Dogs without a flag id are always listed.
				MmCharacter.Param characterParam = MasterManager.Characters.Find(FilteredDogCharacter[i].CharacterId);
				if (!string.IsNullOrEmpty(characterParam.NeedDLCFlagId))
				{
					Debug.Log("CharaID:" + FilteredDogCharacter[i].CharacterId + " NEED_DLC_FLAG:" + characterParam.NeedDLCFlagId);
					if (DLCManager.IsFlagEnable(characterParam.NeedDLCFlagId))
					{
						_selectableCharacterEntities.Add(FilteredDogCharacter[i]);
					}
					else
					{
						// Skipping here adds no row for this dog, which keeps row ids and
						// _selectableCharacterEntities indices aligned. OnFocusCharacter and
						// OnDecideCharacter index by row id.
						continue;
					}
				}
				else
				{
					_selectableCharacterEntities.Add(FilteredDogCharacter[i]);
				}

				// The decide sound is set to the MUTE id. The feedback for a choice comes from the
				// voice and dialog in OnDecideCharacter.
				listParameter.SetDecideSeID("MUTE");
				

				// The second extension slot carries the CharacterId, and the first slot is left
				// null.
				listParameter.extensionText.Add(null);
				listParameter.extensionText.Add(FilteredDogCharacter[i].CharacterId); // 比較用にCharacterId送る

				// メニューリストの追加
				listParameterList.Add( listParameter );
			}

			// If no dog is selectable, a single placeholder row is shown that only supports
			// cancel. It has no focus or decide callback, so nothing indexes the empty entity
			// list.
			if (listParameterList.Count == 0)
			{
				var listParameter = new MenuListModuleParameterBase();
				listParameter.SetName(UiUtils.GetTextMessageMaster("COMMON_LIST_NULL"));
				listParameter.cancelCallback = new MenuListModuleParameterBase.Callback(OnCancelCharacter);
				listParameterList.Add(listParameter);
			}

			// リストの初期化
			_menuListModuleCharacter.SetMenuID( MenuManager.MenuID.DOG_HOUSE );
			_menuListModuleCharacter.Initialize( listParameterList, 7, true );
		}

		/// <summary>
		/// 操作切り替え
		/// </summary>
		void OperationSwitch(OperationType type)
		{
			// ROOT resumes the root module and hides the character list, status panel and
			// selection background. CHARACTER_SELECT does the reverse, moves the list to its
			// second position and routes the close button to the cancel handler. The button guide
			// is rebuilt in both cases.
			switch (type)
			{
				case OperationType.ROOT:
					_menuListModuleRoot.Resume();
					_menuListModuleCharacter.Suspend(true);
					_activeListModule = _menuListModuleRoot;
					_canvasCharacter.alpha = 0f;
					_canvasStatus.alpha = 0f;

					// 犬選択時背景
					_backGroundListCharacter.SetActive(false);
					break;

				case OperationType.CHARACTER_SELECT:
					_menuListModuleRoot.Suspend(true);
					_menuListModuleCharacter.Resume();
					_activeListModule = _menuListModuleCharacter;
					_canvasCharacter.alpha = 1f;
					_canvasStatus.alpha = 1f;

					// 犬選択時背景
					_backGroundListCharacter.SetActive(true);

					// リスト位置変更
					if (_menuListPosition != null)
					{
						_menuListPosition.ShowPosition2();
					}

					// メニューの右上押下時
					MenuManager.Instance.SetCloseButtonCallBack(OnCancelCharacter);
					break;

				default:
					break;
			}

			UpdateButtonGuide();
		}

		/// <summary>
		/// プレイヤーステータスの更新
		/// </summary>
		void UpdatePlayerStatus(CharacterEntity selectCharacter)
		{
			// Each text field is called through the null-conditional operator, so a missing field
			// is skipped while the rest still update.
			_statusName?.SetText(UiUtils.GetCharacterName(selectCharacter.CharacterId));
			_statusLevel?.SetText(selectCharacter.Level.ToString());
			_statusHp?.SetText(selectCharacter.GetMaxHp().ToString());

			_statusAttackC?.SetText(GetItemName(selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER)));
			_statusAttackL?.SetText(GetItemName(selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_LEFT)));
			_statusAttackR?.SetText(GetItemName(selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_RIGHT)));

			_statusDescription?.SetText(UiUtils.GetDogDescription(selectCharacter));
		}

		/// <summary>
		/// Returns an empty string for an empty slot. Otherwise it returns the item's public name
		/// wrapped in a color tag chosen from the item's total mod score.
		/// </summary>
		string GetItemName(ItemEntity item)
		{
			string result = "";
			if (item != null)
			{
				result = item.PublicName;
				result = UiUtils.InsertColorTag(result, UiUtils.GetModScoreColorType(item.GetModTotalScore()));
			}
			
			return result;
		}

		/// <summary>
		/// SE再生
		/// </summary>
		void PlaySE(CharacterEntity character)
		{
			// Plays VOICE_JOY through the sound manager. OnDecideCharacter calls this only after
			// the new dog's voice resources have finished loading.
			SoundManager.Instance.PlayVoice("VOICE_JOY");
		}

		/// <summary>
		/// 立ち絵　ストジャン　初期値：全表示
		/// </summary>
		void SetVisibleBgDogs()
		{
			// Hides every standing image, then turns on one image for each owned character whose
			// id matches one of the three cases, at positions 0 to 2. Other ids show nothing, and
			// _imagesDog needs at least three entries for the cases to index.
			if (_imagesDog == null)
			{
				return;
			}

			//犬立ち絵を全て非表示
			foreach (Image image in _imagesDog)
			{
				image.gameObject.SetActive(false);
			}

			//立ち絵を犬の数だけ表示
			foreach (CharacterEntity characterEntity in _allCharacterEntities)
			{
				switch (characterEntity.CharacterId)
				{
					case "DC001":
						_imagesDog[0].gameObject.SetActive(true);
						break;

					case "DC002":
						_imagesDog[1].gameObject.SetActive(true);
						break;

					case "DC003":
						_imagesDog[2].gameObject.SetActive(true);
						break;
				}
			}
		}

		/// <summary>
		/// Turns every dark overlay on, then turns off the one for the active character, so only
		/// the active dog appears uncovered. It runs at startup and again after each selection.
		/// </summary>
		void UpdateSelectionColorBgDogs()
		{
			// 一旦全部表示
			if (_imagesDogBlack == null)
			{
				return;
			}

			foreach(Image image in _imagesDogBlack)
			{
				image.gameObject.SetActive(true);
			}

			//選択しているキャラは表示しない
			var activePC = GameManager.GetActivePc();
			// The same three ids map to overlay positions 0 to 2. Any other active id leaves every
			// overlay on.
			switch( activePC.CharacterId )
			{
				case "DC001":
					_imagesDogBlack[0].gameObject.SetActive(false);
					break;

				case "DC002":
					_imagesDogBlack[1].gameObject.SetActive(false);
					break;

				case "DC003":
					_imagesDogBlack[2].gameObject.SetActive(false);
					break;

				default:
					break;
			}
		}

		/// <param name="id"></param>
		public void OnDecideRoot(int id)
		{
			// The id is the row index from MakeListRoot, so the two branches mirror its two
			// layouts. The dog select case fills the status panel with the dog at _selectDogIndex,
			// the last focused row.
			var sampleP = Dogs.Core.Const.GetInt("SAMPLE_PLAY_MODE");
			var isEarlyAccess = Dogs.Core.Const.GetInt("EARLY_ACCESS_MODE");
			if( sampleP == 0 )
			{
				switch (id)
				{
					case 0: // 装備
						MenuManager.Instance.MenuOpen
						(
							MenuManager.MenuID.WEAPON_EQUIP,
							MenuManager.MenuOpenType.OVERRAY,
							null,
							null
						);
						break;
						
					// 犬ビュー（ギャラリー）
					case 1:
						Debug.LogWarning("犬ビューを選択");

						MenuManager.Instance.GoToDogView();
						break;
					case 2: // アイテムボックス
						MenuManager.Instance.MenuOpen
						(
							MenuManager.MenuID.ITEM,
							MenuManager.MenuOpenType.OVERRAY,
							null,
							null
						);
						break;

					case 3: // 最重要プレイヤーキャラクター
						OperationSwitch(OperationType.CHARACTER_SELECT);
						UpdatePlayerStatus(_selectableCharacterEntities[_selectDogIndex]);
						break;

					default:
						break;
				}
			}
			else
			{
				switch (id)
				{
					case 0: // 装備
						MenuManager.Instance.MenuOpen
						(
							MenuManager.MenuID.WEAPON_EQUIP,
							MenuManager.MenuOpenType.OVERRAY,
							null,
							null
						);
						break;

					case 1: // アイテムボックス
						MenuManager.Instance.MenuOpen
						(
							MenuManager.MenuID.ITEM,
							MenuManager.MenuOpenType.OVERRAY,
							null,
							null
						);
						break;

					case 2: // 最重要プレイヤーキャラクター
						OperationSwitch(OperationType.CHARACTER_SELECT);
						UpdatePlayerStatus(_selectableCharacterEntities[_selectDogIndex]);
						break;

					default:
						break;
				}
			}
			
		}

		/// <summary>
		/// 戻る
		/// </summary>
		/// <param name="id"></param>
		public void OnCancelRoot(int id)
		{
			// Cancel from any root row closes the whole menu.
			MenuClose();
			
		}

		/// <summary>
		/// Holds the row index of the last focused dog. Initialize resets it to 0, and OnDecideRoot
		/// reads it when entering the selection list.
		/// </summary>
		int _selectDogIndex;
		/// <summary>
		/// フォーカス
		/// </summary>
		/// <param name="id"></param>
		public void OnFocusCharacter(int id)
		{
			// Focus changes refresh the status panel at once and remember the row for the next
			// time the list is entered.
			UpdatePlayerStatus(_selectableCharacterEntities[id]);
			_selectDogIndex = id;
		}

		/// <summary>
		/// While this is false, MenuUpdate skips ModuleUpdate, so the list ignores input from a
		/// decision until the confirmation dialog is dismissed.
		/// </summary>
		bool _isUpdatelist = true;//犬別ボイスアップデートのフラグ

		/// <summary>
		/// PC選択
		/// </summary>
		/// <param name="id"></param>
		public void OnDecideCharacter(int id)
		{
			// The active character is set first, then its voice resources start loading. The
			// coroutine waits for loading to finish before playing the voice, calling
			// EquipEmptyWeapon and opening the dialog whose OK callback turns list updates back
			// on.
			GameManager.SetActivePc(_selectableCharacterEntities[id]);
			SoundManager.Instance.VoiceResourceLoad(_selectableCharacterEntities[id].CharacterId, SoundManager.Instance.GetVoiceType());

			UpdateSelectionColorBgDogs();

			_isUpdatelist = false;

			// ボイスリソースのロード
			StartCoroutine(WaitLoadingVoiceResource(() =>
			{
				PlaySE(_selectableCharacterEntities[id]);
				UiUtils.EquipEmptyWeapon(_selectableCharacterEntities[id]);

				MenuManager.Instance.DialogOpenOK
				(
					UiUtils.GetCharacterName(_selectableCharacterEntities[id].CharacterId) + "\n" + UiUtils.GetTextMessageMaster("CAMP_DOG_HOUSE_DIALOG_CHARACTER"),
					() =>
					{
						_isUpdatelist = true;
					}
					, "CURSOR_DECIDE"
				);
			}));
		}


		/// <summary>
		/// 戻る
		/// </summary>
		/// <param name="id"></param>
		public void OnCancelCharacter(int id)
		{
			// Switches back to ROOT and also returns the close button to MenuClose, which
			// OperationSwitch itself does not do.
			OperationSwitch(OperationType.ROOT);
			MenuManager.Instance.SetCloseButtonCallBack(MenuClose);
		}
		/// <summary>
		/// 戻る
		/// </summary>
		void OnCancelCharacter()
		{
			// Only switches back to ROOT and leaves the close button callback unchanged.
			OperationSwitch(OperationType.ROOT);
		}

		/// <summary>
		/// DLC証明ミス
		/// </summary>
		/// <param name="id"></param>
		public void OnDLCError(int id)
		{
			// Logs and opens an OK dialog whose callback, DlcErrorCallback, does nothing.
			Debug.Log("DLCでエラー");
			MenuManager.Instance.DialogOpenOK("NOT FOUND DLC", DlcErrorCallback, "CURSOR_DECIDE");
		}

		void DlcErrorCallback()
		{

		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override void MenuInitualize()
		{
			// Prepares the loading icon before the first stage advances.
			_loadingIcon.Initialize();
			MenuManager.Instance.MenuSequenceNext( this );
		}

		/// <summary>
		/// 入場前の待機
		/// </summary>
		public override void MenuStartWait()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override void MenuStart()
		{
			// Hides the loading icon and opens the button guide before Initialize builds the
			// lists. The sequence advances only after the lists exist.
			_loadingIcon.gameObject.SetActive(false);
			MenuManager.Instance.OpenButtonGuide();

			Initialize();
			MenuManager.Instance.MenuSequenceNext( this );
		}

		/// <summary>
		/// 入場アニメーション
		/// </summary>
		public override void MenuIn()
		{
			// アニメーターの状態をオープンに変更する
			_animator.SetTrigger( "MenuIn" );

			// リスト位置変更
			if (_menuListPosition != null)
			{
				_menuListPosition.ShowPosition1();
			}


			// Advances the sequence only after WaitAnimation finishes on the MenuIn trigger.
			StartCoroutine
			(
				WaitAnimation
				(
					_animator,
					() => MenuManager.Instance.MenuSequenceNext( this )
				)
			);
		}

		/// <summary>
		/// 使用時の更新
		/// </summary>
		public override void MenuUpdate()
		{
			// リストの更新処理
			if ( _activeListModule != null && _isUpdatelist )
			{
				// Only the module chosen by OperationSwitch is updated, and only while no
				// character decision is pending.
				_activeListModule.ModuleUpdate();
			}
		}

		/// <summary>
		/// 退場前の待機
		/// </summary>
		public override void MenuEnd()
		{
			MenuManager.Instance.MenuSequenceNext( this );
		}

		/// <summary>
		/// 退場アニメーション
		/// </summary>
		public override void MenuOut()
		{
			// アニメーターの状態をクローズに変更する
			_animator.SetTrigger( "MenuOut" );

			// As with MenuIn, the next stage starts only after the MenuOut animation has been
			// waited on.
			StartCoroutine
			(
				WaitAnimation
				(
					_animator,
					() => MenuManager.Instance.MenuSequenceNext( this )
				)
			);
		}

		/// <summary>
		/// 終了時の処理
		/// </summary>
		public override void MenuFinish()
		{
			// Closes the button guide that MenuStart opened, then advances.
			MenuManager.Instance.CloseButtonGuide();
			MenuManager.Instance.MenuSequenceNext( this );
		}

		/// <summary>
		/// 削除時にしておく処理
		/// </summary>
		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext( this );
		}

		/// <summary>
		/// 再開時の動作
		/// </summary>
		public override void ResumeMenuOverRay()
		{
			// Reopens the button guide and refills it with the decide and back labels.
			MenuManager.Instance.OpenButtonGuide();
			UpdateButtonGuide();
		}

		void UpdateButtonGuide()
		{
			// Clears and rebuilds the guide with decide on A and back on B, then refreshes it.
			// Both operation states use the same labels.
			MenuManager.Instance.ClearButtonGuide();
			MenuManager.Instance.SetButtonGuide( ButtonGuideMenu.ButtonIconType.TYPE_A, UiUtils.GetTextMessageMaster( "COMMON_BUTTON_DECIDE" ) );
			MenuManager.Instance.SetButtonGuide( ButtonGuideMenu.ButtonIconType.TYPE_B, UiUtils.GetTextMessageMaster( "COMMON_BUTTON_BACK" ) );
			MenuManager.Instance.UpdateButtonGuide();
		}

		IEnumerator WaitLoadingVoiceResource(UnityAction completed)
		{
			// The icon is shown only when one is assigned. The WaitUntil below polls each frame
			// until the sound manager reports that voice loading is finished.
			if (_loadingIcon)
			{
				_loadingIcon.gameObject.SetActive(true);
				_loadingIcon.Show();
			}

			yield return new WaitUntil(() => !SoundManager.Instance.IsVoiceResourceLoading());

			_loadingIcon.Hide();
			_loadingIcon.gameObject.SetActive(false);

			// Runs the caller's continuation only after loading has ended and the icon is hidden.
			completed();
		}
	}
}
