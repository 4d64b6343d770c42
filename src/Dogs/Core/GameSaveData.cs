/*
 * Holds the game state written to disk, including characters, gold, known items, trophies,
 * difficulty, flags and inventories. Unity cannot serialize dictionaries, so OnBeforeSerialize
 * flattens each map into index-aligned key and value lists and OnAfterDeserialize rebuilds the two
 * runtime maps. OnBeforeSerialize also reads private fields of the flag, quest flag and inventory
 * manager singletons through reflection. The ExportTo methods write the stored state back into
 * those managers the same way. NewGame builds a fresh instance with defaults and one starting dog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

using Garvaren.Core;
using Garvaren.UI;


namespace Dogs.Core
{
	//	ゲーム設定に付随したデータ
	[ System.Serializable ]
	public class GameSaveData : ISerializationCallbackReceiver
	{
		/// <summary>
		/// Used with Type.GetField to reach private instance fields of the manager singletons by
		/// name; reading and writing go through FieldInfo.GetValue and SetValue.
		/// </summary>
		const BindingFlags GET_FLAGS = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField;
		const BindingFlags SET_FLAGS = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField;


		//==========================================================
		//	データフィールド
		//==========================================================

		[ SerializeField ] [ Header( "Character" ) ] private List<Character.CharacterEntity>	_dogEntities;
		/// <summary>
		/// EntityId of the controlled character; NewGame sets it to the first dog's EntityId.
		/// </summary>
		[ SerializeField ]							private ulong								_activePc;


		[ SerializeField ] [ Header( "Inventory" ) ] private int				_gold;
		[ SerializeField ]							private List<string>		_knownItemIdSet;

		[ SerializeField ] [ Header( "System Control" ) ] private List<string>			_unlockedTrophies;
		[ SerializeField ]								private Difficulty				_configDifficulty;
		[ SerializeField ]								private string					_activeQuestId;

		/// <summary>
		/// Not serialized by Unity; mirrored into _destroyCount_key and _destroyCount_val at save
		/// and rebuilt from them at load.
		/// </summary>
		[ System.NonSerialized ] private Dictionary<string, int>	_destroyCount;	//	※fieldドロップのフック判定
		[ System.NonSerialized ] private Dictionary<int, string>	_messageVariables;


		//	ダンジョン内のセーブデータフラグ
		[ SerializeField ] private bool					_inDungeonSaveData;
		//	シリアライズ用
		[ SerializeField ] private List<string>			_destroyCount_key;
		/// <summary>
		/// Index-aligned with _destroyCount_key, so entry i pairs key[i] with val[i]; the rebuild
		/// walks the key list, so this list must be at least as long.
		/// </summary>
		[ SerializeField ] private List<int>			_destroyCount_val;
		/// <summary>
		/// Integer keys for MessageVariables, paired by index with _messageVariables_val.
		/// </summary>
		[ SerializeField ] private List<int>			_messageVariables_key;
		[ SerializeField ] private List<string>			_messageVariables_val;

		/// <summary>
		/// Replaced by a new instance on every save, and replayed by ExportToDungeonManager.
		/// </summary>
		[ SerializeField ] private Map.DungeonManager.DungeonSaveData	_dungeonSaveData;


		//	シリアライズ用
		[ SerializeField ] private List<string>			_flags_key;
		/// <summary>
		/// Snapshot of FlagManager's private m_flags map, paired by index with _flags_key;
		/// ExportToFlagManager writes it back.
		/// </summary>
		[ SerializeField ] private List<int>			_flags_val;
		[ SerializeField ] private List<string>			_questFlags_key;
		/// <summary>
		/// Snapshot of QuestFlagManager's private m_questFlags map, paired by index with
		/// _questFlags_key.
		/// </summary>
		[ SerializeField ] private List<uint>			_questFlags_val;

		/// <summary>
		/// Holds the item box's own list object read by reflection, not a copy, so changes to the
		/// box appear here until the next save.
		/// </summary>
		[ SerializeField ] private List<Item.ItemEntity>	_itemBox_list;
		[ SerializeField ] private List<string>				_itemBox_stack_key;
		[ SerializeField ] private List<int>				_itemBox_stack_val;

		/// <summary>
		/// Storage-box counterpart of _itemBox_list and the two stack lists above.
		/// </summary>
		[ SerializeField ] private List<Item.ItemEntity>	_storageBox_list;
		[ SerializeField ] private List<string>				_storageBox_stack_key;
		[ SerializeField ] private List<int>				_storageBox_stack_val;




		//==========================================================
		//	Properties
		//==========================================================

		public List<Character.CharacterEntity>	CharacterEntities	{ get { return _dogEntities; } }
		public ulong							ActivePc			{ get { return _activePc; } }

		public void	SetActivePc( ulong newActivePc ) { _activePc = newActivePc; }

		public int 					Gold					{ get { return _gold; } }
		public List<string>			KnownItemIdSet			{ get { return _knownItemIdSet; } }
		public List<string>			UnlockedTrophies		{ get { return _unlockedTrophies; } }


		public void	SetGold( int newGold ) { _gold = newGold; }
		public Difficulty				ConfigDifficulty		{ get { return _configDifficulty; } }

		public void	SetConfigDifficulty( Difficulty newConfigDifficulty ) { _configDifficulty = newConfigDifficulty; }

		public string				ActiveQuestId			{ get { return _activeQuestId; } }


		public void	SetActiveQuestId( string newActiveQuestId ) { _activeQuestId = newActiveQuestId; }

		public bool					InDungeonSaveData		{ get { return _inDungeonSaveData; } }

		public void	SetInDungeonSaveData( bool b )	{ _inDungeonSaveData = b; }



		//	Proc destroy Counter
		public Dictionary<string, int>	DestroyCount		{ get { return _destroyCount; } }

		public Dictionary<int, string>	MessageVariables	{ get { return _messageVariables; } }



		//==========================================================
		//	ISerializationCallbackReceiver 実装
		//==========================================================
		//
		//	このクラスはDiskにWriteするデータ構造であり、ゲーム中の実行で直接使うことは想定されていない。
		//	現実的には、セーブ時に現在の状態がこのクラスに保存され、
		//	ロード時にこのクラスに保存されたデータがゲーム中のデータ構造に書き戻される。
		//
		//	しかし、「IDから直接Lookupした結果を書き戻す」というのは煩雑なのだが、
		//	それに加えて、「描画コントールの依存性」という問題が生じる。
		//	Loadしたときに、依存構造のうちの上流側の状態を定め、
		//	下流側の生成・破棄・状態を設定する、という手順は非常に難しい。
		//	
		//	例１）
		//	キャラクタの数を変化させ、GameObjectのActive状態を変更した上で、
		//	その中に保持されている「持ち物情報」から見た目を再構成することになるため、	
		//	順番生成・初期化には慎重な対応を要するだろう。
		//
		void		ISerializationCallbackReceiver.OnBeforeSerialize()
		{
			//	DestroyCount Mapのバックアップ
			if(_destroyCount != null)
			{
				// Keys and Values of one Dictionary enumerate in matching order, so the two new
				// lists stay index-aligned; a null map leaves the previously saved lists in place.
				_destroyCount_key	= new List<string>(	_destroyCount.Keys ) ;
				_destroyCount_val	= new List<int>(	_destroyCount.Values ) ;
			}

			//	MessageVariables Mapのバックアップ
			if(_messageVariables != null)
			{
				_messageVariables_key	= new List<int>(	_messageVariables.Keys ) ;
				_messageVariables_val	= new List<string>(	_messageVariables.Values ) ;
			}

			//	MmシステムのQuestFlagManagerの状態をGameSaveDataに保存
			{
				// When the manager is absent, the quest flag lists keep whatever they held before.
				var mgr = QuestFlagManager.Instance;
				if(mgr != null)
				{
					//	private dictionaryなのでリフレクション使わなきゃいかんのか…
					var dictionary				= (Dictionary<string,uint>)mgr.GetType().GetField( "m_questFlags", GET_FLAGS ).GetValue( mgr );
					// If the field name "m_questFlags" does not exist, GetField returns null and
					// the GetValue call throws NullReferenceException.
					_questFlags_key				= new List<string>	( dictionary.Keys ) ;
					_questFlags_val				= new List<uint>	( dictionary.Values ) ;
				}
			}

			//	MmシステムのFlagManagerの状態をGameSaveDataに保存
			{
				var mgr = FlagManager.Instance;
				if(mgr != null)
				{
					//	private dictionaryなのでリフレクション使わなきゃいかんのか…
					var dictionary		= (Dictionary<string,int>)mgr.GetType().GetField( "m_flags", GET_FLAGS ).GetValue( mgr );
					_flags_key			= new List<string>	( dictionary.Keys ) ;
					_flags_val			= new List<int>		( dictionary.Values ) ;
				}
			}

			//	ダンジョンマネージャの状態を保存
			{
				// A fresh DungeonSaveData is created each save; what it holds is decided by its
				// own constructor.
				_dungeonSaveData = new Map.DungeonManager.DungeonSaveData();
			}

			//	インベントリマネージャの状態を保存
			{
				//	MmシステムのInventoryManagerの状態をGameSaveDataに保存
				var mgr						= InventoryManager.Instance;
				if(mgr != null)
				{
					// Reused for the item box and then the storage box; both go through the same
					// private field names.
					InventoryBox    inventoryBox;
					{
						//	ItemBox
						inventoryBox		= (InventoryBox)mgr.GetType().GetField( "_itemBox", GET_FLAGS ).GetValue( mgr );
						// Stack counts are copied into new lists, whereas the item list below is
						// kept by reference.
						Dictionary<string, int> stackItemDictionary = (Dictionary<string, int>)inventoryBox.GetType().GetField( "_stackItemDictionary", GET_FLAGS ).GetValue( inventoryBox );

						//	キー
						_itemBox_stack_key			= new List<string>	( stackItemDictionary.Keys ) ;
						//	スタックの値
						_itemBox_stack_val			= new List<int>		( stackItemDictionary.Values ) ;
						FieldInfo field = inventoryBox.GetType().GetField( "_inventoryItemList", GET_FLAGS );
						_itemBox_list = (List<Item.ItemEntity>)field.GetValue( inventoryBox );

					}

					{
						//	StorageBox
						inventoryBox		= (InventoryBox)mgr.GetType().GetField( "_storageBox", GET_FLAGS ).GetValue( mgr );
						Dictionary<string, int> stackItemDictionary = (Dictionary<string, int>)inventoryBox.GetType().GetField( "_stackItemDictionary", GET_FLAGS ).GetValue( inventoryBox );

						//	キー
						_storageBox_stack_key		= new List<string>	( stackItemDictionary.Keys ) ;
						//	スタックの値
						_storageBox_stack_val		= new List<int>		( stackItemDictionary.Values ) ;
						FieldInfo field = inventoryBox.GetType().GetField( "_inventoryItemList", GET_FLAGS );
						_storageBox_list = (List<Item.ItemEntity>)field.GetValue( inventoryBox );
					}
				}
			}

			Garvaren.Debugging.Logger.Important("done.");
		}


		/// <summary>
		/// Rebuilds DestroyCount and MessageVariables from their parallel lists, giving an empty
		/// map if either list is missing. A duplicate key makes Dictionary.Add throw
		/// ArgumentException, and a value list shorter than its key list throws
		/// ArgumentOutOfRangeException. Flags, quest flags and inventories stay as lists until the
		/// ExportTo methods apply them.
		/// </summary>
		void		ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			//	DestroyCount Mapの復元
			{
				var map = new Dictionary<string, int>();
				if(
					_destroyCount_key != null && 
					_destroyCount_val != null 
				)
				{
					for(int i = 0; i < _destroyCount_key.Count; i++)
					{
						// Example: keys ["a","b"] and values [3,1] give the map {a:3, b:1}.
						map.Add( _destroyCount_key[i], _destroyCount_val[i] );
					}
				}
				_destroyCount = map;
			}

			//	MessageVariables Mapの復元
			{
				var map = new Dictionary<int, string>();
				if(
					_messageVariables_key != null && 
					_messageVariables_val != null 
				)
				{
					for(int i = 0; i < _messageVariables_key.Count; i++)
					{
						map.Add( _messageVariables_key[i], _messageVariables_val[i] );
					}
				}
				_messageVariables = map;
			}


			Garvaren.Debugging.Logger.Important("done.");
		}



		//==========================================================
		//	Export Process
		//==========================================================
		public void ExportToGameManager()
		{
			//	書き込み対象データ
			//	GameManager.cs
			{
				//	Setting private field by Reflection
				var mgr = GameManager.Instance;
				if(mgr != null)
				{
					// Points GameManager's private m_saveData at this object itself, so later
					// edits through either reference are shared.
					FieldInfo field = mgr.GetType().GetField( "m_saveData", SET_FLAGS );
					field.SetValue( mgr, this );
					Garvaren.Debugging.Logger.Important("succeed.");
				}
			}
		}

		/// <summary>
		/// 1回のExportでは、セットされたデータ領域全てが書き込まれるので、
		/// 1度でも書き込みが行われたら全て書き込みを行う
		/// 
		/// 戦闘ステートの保存はややこしいので、
		/// とりあえず戦闘状態は保存しない。
		/// </summary>
		public void ExportToDungeonManager()
		{
			{
				{
					// Requires _dungeonSaveData to be set, which happens during a save or a load;
					// NewGame does not set it.
					_dungeonSaveData.Restore();
				}
			}

			Garvaren.Debugging.Logger.Important("done.");
		}


		/// <summary>
		/// Does nothing unless all six inventory lists are non-null, so both boxes are restored
		/// together or not at all.
		/// </summary>
		public void ExportToInventoryManager()
		{
			if( null != _itemBox_list 
				&& null != _itemBox_stack_key 
				&& null != _itemBox_stack_val 
				&& null != _storageBox_list 
				&& null != _storageBox_stack_key 
				&& null != _storageBox_stack_val 
			)
			{
				//	インベントリのセットアップ
				InventoryManager Mgr = InventoryManager.Instance;

				//	ItemBox
				if(Mgr != null)
				{
					{
						FieldInfo field;
						//	ItemBox
						InventoryBox inventoryBox = (InventoryBox)Mgr.GetType().GetField( "_itemBox", GET_FLAGS ).GetValue( Mgr );

						//	↑にたまたま登録されていなかったら
						Dictionary<string, int> recoveredStackItemDictionary = new Dictionary<string,int>();
						// Entry i of the key list pairs with entry i of the value list; a
						// duplicate key throws.
						for(int i = 0; i < _itemBox_stack_key.Count; i++)
						{
							recoveredStackItemDictionary.Add( _itemBox_stack_key[i], _itemBox_stack_val[i] );
						}

						//	開発中にデバッグ的に項目を追加しても、削除予定の項目を閲覧できるようにするため。
						foreach(var elem in MasterManager.Items.List)
						{
							// Every master item missing from the save gets a count of 0. Example:
							// the saved keys are {A,B} and the master list is {A,B,C}, so C is
							// added with count 0.
							if(!recoveredStackItemDictionary.ContainsKey( elem.ItemId ))
							{
								UnityEngine.Debug.Log("StackItemDictionary Update:" + elem.ItemId );
								recoveredStackItemDictionary.Add( elem.ItemId, 0 );
							}
						}

						// Ids not in the master dictionary are gathered first and removed
						// afterwards, because removing while enumerating a Dictionary throws
						// InvalidOperationException.
						List<string> deleteTarget = new List<string>();
						foreach( KeyValuePair<string, int> map in recoveredStackItemDictionary )
						{
							if(!MasterManager.Items.Dict.ContainsKey(map.Key))
							{
								deleteTarget.Add( map.Key );
							}
						}
						foreach(string id in deleteTarget )
						{
							recoveredStackItemDictionary.Remove( id );
						}

						//	Setting private field by Reflection
						field = inventoryBox.GetType().GetField( "_stackItemDictionary", SET_FLAGS );
						// The box receives a new dictionary, but _itemBox_list is assigned by
						// reference, so the box and this object share one list.
						field.SetValue( inventoryBox, recoveredStackItemDictionary );
						field = inventoryBox.GetType().GetField( "_inventoryItemList", SET_FLAGS );
						field.SetValue( inventoryBox, _itemBox_list );

					}

					{
						//	StorageBox
						InventoryBox inventoryBox = (InventoryBox)Mgr.GetType().GetField( "_storageBox", GET_FLAGS ).GetValue( Mgr );
						//	↑にたまたま登録されていなかったら
						Dictionary<string, int> recoveredStackItemDictionary = new Dictionary<string,int>();
						// Same reconciliation as the item box: rebuild from the lists, add missing
						// master ids at 0, drop ids unknown to master.
						for(int i = 0; i < _storageBox_stack_key.Count; i++)
						{
							recoveredStackItemDictionary.Add( _storageBox_stack_key[i], _storageBox_stack_val[i] );
						}

						//	開発中にデバッグ的に項目を追加しても、削除予定の項目を閲覧できるようにするため。
						foreach(var elem in MasterManager.Items.List)
						{
							if(!recoveredStackItemDictionary.ContainsKey( elem.ItemId ))
							{
								UnityEngine.Debug.Log("StackItemDictionary Update:" + elem.ItemId );
								recoveredStackItemDictionary.Add( elem.ItemId, 0 );
							}
						}

						List<string> deleteTarget = new List<string>();
						foreach( KeyValuePair<string, int> map in recoveredStackItemDictionary )
						{
							if(!MasterManager.Items.Dict.ContainsKey(map.Key))
							{
								deleteTarget.Add( map.Key );
							}
						}
						foreach(string id in deleteTarget )
						{
							recoveredStackItemDictionary.Remove( id );
						}

						//	Setting private field by Reflection
						FieldInfo field = inventoryBox.GetType().GetField( "_stackItemDictionary", SET_FLAGS );
						field.SetValue( inventoryBox, recoveredStackItemDictionary );
						field = inventoryBox.GetType().GetField( "_inventoryItemList", SET_FLAGS );
						field.SetValue( inventoryBox, _storageBox_list );

					}
					Garvaren.Debugging.Logger.Important("succeed.");
				}
			}
		}

		public void ExportToFlagManager()
		{
			// Nothing is applied when either flag list is missing; flag ids no longer in master
			// are kept, since there is no removal step here.
			if( null != _flags_key && null != _flags_val )
			{
				var mgr = Garvaren.Core.FlagManager.Instance;
				if(mgr != null)
				{
					//	↑にたまたま登録されていなかったら
					Dictionary<string,int> recoveredMap = new Dictionary<string,int>();
					for(int i = 0; i < _flags_key.Count; i++)
					{
						recoveredMap.Add( _flags_key[i], _flags_val[i] );
					}

					//	開発中にデバッグ的にフラグを追加しても、削除予定のフラグを閲覧できるようにするため。
					foreach(var elem in MasterManagerBase.Flags.List)
					{
						// Each master flag absent from the save is added with value 0, so newly
						// defined flags start cleared.
						if(!recoveredMap.ContainsKey( elem.FlagId ))
						{
							UnityEngine.Debug.Log("FlagDictionary Update:" + elem.FlagId );
							recoveredMap.Add( elem.FlagId, 0 );
						}
					}

					//	Setting private field by Reflection
					FieldInfo field = mgr.GetType().GetField( "m_flags", SET_FLAGS );
					field.SetValue( mgr, recoveredMap );
					Garvaren.Debugging.Logger.Important("succeed.");
				}
			}
		}

		public void ExportToQuestFlagManager()
		{
			// Quest flags are written back exactly as saved, with no reconciliation against master
			// data.
			if( null != _questFlags_key && null != _questFlags_val )
			{
				var mgr = Garvaren.Core.QuestFlagManager.Instance;
				if(mgr != null)
				{
					Dictionary<string,uint> recoveredMap = new Dictionary<string,uint>();
					for(int i = 0; i < _questFlags_key.Count; i++)
					{
						recoveredMap.Add( _questFlags_key[i], _questFlags_val[i] );
					}
					//	Setting private field by Reflection
					FieldInfo field = mgr.GetType().GetField( "m_questFlags", SET_FLAGS );
					field.SetValue( mgr, recoveredMap );
					Garvaren.Debugging.Logger.Important("succeed.");
				}
			}
		}

		//==========================================================
		//	First Exe
		//==========================================================
		static public GameSaveData	NewGame( out GameSaveData data )
		{
			Garvaren.Debugging.Logger.Important("######### CREATE NEW SAVEDATA #########");
			// The same new object is stored in the out parameter and returned.
			data = new GameSaveData();

			// Calls Initialize on the InventoryManager singleton before the new data is filled in.
			Garvaren.Core.Singleton<Garvaren.UI.InventoryManager>.Instance.Initialize();

			// プレイヤ関連.
			data._gold			= 0;

			data._knownItemIdSet		= new List<string>();
			data._unlockedTrophies		= new List<string>();
			data._configDifficulty		= Difficulty.NORMAL;

			data._destroyCount			= new Dictionary<string, int>();
			data._messageVariables		= new Dictionary<int, string>();

			//	ステータスの初期化
			data._dogEntities	= new List<Character.CharacterEntity>();

			// The starting dog is built from Const.FIRST_CHARACTER_ID and becomes the only entry
			// in the character list.
			Character.CharacterEntity newCharacterEntity = Character.CharacterEntity.CreateAsDog( Const.FIRST_CHARACTER_ID, true );
			data._dogEntities.Add( newCharacterEntity );

			data._activePc		= newCharacterEntity.EntityId;

			return data;
		}


		/// <summary>
		/// Stored in _configDifficulty; NewGame starts at NORMAL.
		/// </summary>
		public enum Difficulty
		{
			NORMAL,
			HARD,
			HELL,
			HEAVEN,		//	使われない
			RAGNAROK,	//		〃	
			/// <summary>
			/// Has the same underlying value as HELL (2), so the two compare equal and cannot both
			/// be case labels in one switch.
			/// </summary>
			HellBlazing = HELL,	//	ReleaseHigherDifficulty の上限
		}
	}
}
