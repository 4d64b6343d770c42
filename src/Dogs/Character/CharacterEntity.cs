/*
 * Holds the live and saved state of one dog or enemy: HP, experience, equipment slots, consumable
 * item slots, buffs and bad conditions. CreateAsDog and CreateAsEnemy pick a max-HP formula
 * through a delegate, equip starting items from master data, then mark every cache dirty. Max HP,
 * speed, speed ratio, freezing and dodge cooling time are computed lazily and cached behind flags
 * that SetDirty raises together. Equipping, buff changes, experience gain and deserialization call
 * SetDirty, which also notifies dirty observers. Equipment is stored as item entity ids, looked up
 * first in the character's own unmanaged items and then in the inventory.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Garvaren.Library;
using Dogs.Core;
using Garvaren.UI;
using Dogs.Item;
using Dogs.Map;
using Dogs.Master;
using Garvaren.Core;

namespace Dogs.Character
{
	/// <summary>
	/// 犬・敵キャラクターのデータを表すクラス
	/// </summary>
	[Serializable]
	public class CharacterEntity : ISerializationCallbackReceiver
	{
		/// <summary>
		/// Chooses the max-HP formula in the factories and in OnAfterDeserialize, and gates the
		/// dog-only buff handling in AddBuff and SetBuffComment.
		/// </summary>
		public enum CharacterClass
		{
			DOG,
			ENEMY,
		}

		/// <summary>
		/// NONE is what buff ids with no matching bad condition map to; it is never stored in
		/// m_condition.
		/// </summary>
		public enum ConditionType
		{
			BURNING,
			FREEZE,
			POISON,
			SLOW,
			NONE,
			MAX,
		}

		/// <summary>
		/// MAX sizes m_equipmentDisposableItems, giving four slots.
		/// </summary>
		public enum DisposableItemSlot
		{
			UP,
			DOWN,
			LEFT,
			RIGHT,
			MAX = RIGHT + 1,
		}

		/// <summary>
		/// Dogs get an equipment array of length MAX (7). Enemies get MAX_ENEMY_ACT (10), and their
		/// act list index i is cast straight to slot i, so ACT_7 to ACT_9 hold acts 7 to 9. MAX and
		/// ACT_7 share the value 7.
		/// </summary>
		public enum EquipSlot
		{
			NONE = -1,	// not in any slot
			WEAPON_CENTER = 0,
			WEAPON_LEFT = 1,
			WEAPON_RIGHT = 2,
			PROTECTOR = 3,
			COLLAR = 4,
			ACCESSORY_1 = 5,
			ACCESSORY_2 = 6,
			MAX = ACCESSORY_2 + 1,
			ACT_7 = ACCESSORY_2 + 1,
			ACT_8 = ACCESSORY_2 + 2,
			ACT_9 = ACCESSORY_2 + 3,
			MAX_ENEMY_ACT = ACCESSORY_2 + 4,
		}
		public ulong EntityId => m_entityId;
		public string CharacterId => m_characterId;
		/// <summary>
		/// Falls back to NoName() when m_name is null or empty; a derived class can override NoName
		/// to change that text.
		/// </summary>
		public string Name
		{
			get
			{
				if (string.IsNullOrEmpty(m_name))
				{
					return NoName();
				}
				return m_name;
			}
		}

		protected virtual string NoName()
		{
			return "(NONAME)";
		}

		/// <summary>
		/// Upper bound for ConvertExpToLevel; with an additional cap of 5 the limit becomes 104.
		/// </summary>
		public int LevelMax => 99 + m_additionalLevelCap;
		public int Exp => m_exp;
		public int Hp
		{
			get { return m_hp; }
			set
			{
				// HPが半分以下になった時と、半分以上回復した時に、Speedの計算を促します。
				float half = Mathf.FloorToInt( GetMaxHp() / 2 );
				// Half is found by integer division, so a max of 101 gives 50; dropping from 51 to
				// 50 crosses it and dirties the speed caches, because GetSpeed adds a bonus at or
				// below half HP. The test uses the unclamped value, and the stored HP is then
				// clamped to 0..max.
				if( ( m_hp > half && value <= half ) || ( m_hp <= half && value > half ) )
				{
					m_dirtySpeed = true;
					m_dirtySpeedRatio = true;
				}

				m_hp = Mathf.Clamp( value, 0, GetMaxHp() );			
			}
		}
		public int SkillPoint => m_skillPoint;
		public IReadOnlyList<BuffEntity> Buffs => m_buffs;

		public CharacterBrain Brain { get; set; }

		public int GetMaxHp()
		{
			// Without a delegate (before a factory or deserialization assigns one) max HP is 1.
			// Otherwise the result is cached until SetDirty.
			if (m_getMaxHpDelegate != null)
			{

				if (!m_dirtyHpMax)
				{
					return m_cacheHpMax;
				}


				m_dirtyHpMax = false;
				m_cacheHpMax = m_getMaxHpDelegate();


				// The character master row is looked up once and kept; ids missing from that
				// master, such as enemy ids, skip the boost.
				if (_mmCharacter == null && MasterManager.Characters.Dict.ContainsKey(m_characterId))
				{
					_mmCharacter = MasterManager.Characters.Find(m_characterId);
				}

				// HpBoost scales the delegate result, truncated by the cast; a base of 200 with a
				// boost of 1.5 caches 300.
				if(_mmCharacter != null)
				{
					var HpBoostCoefficient = _mmCharacter.HpBoost;
					m_cacheHpMax = (int)(m_getMaxHpDelegate() * HpBoostCoefficient);
				}

				return m_cacheHpMax;
			}

			return 1;
		}

		private delegate int GetMaxHpDelegate();

		/// <summary>
		/// Interpolates linearly from the min to the max HP constant across the level table: min
		/// 100, max 1090 and 100 table entries give 10 HP per level, so level 11 gets 100 + 100 =
		/// 200.
		/// </summary>
		private int GetMaxHpAsDog()
		{
			int minHp = Const.GetInt( "DOGS_LEVEL_MIN_HP" );
			int maxHp = Const.GetInt( "DOGS_LEVEL_MAX_HP" );
			int valMinHp = minHp;
			int diffHp = maxHp - valMinHp;
			int maxLevel = MasterManager.Levels.List.Count - 1;

			float hpPerLevel = (float)diffHp / maxLevel;

			int baseHp = valMinHp + (int)(hpPerLevel * (Level - 1));

			var protectorItemEntity = GetEquipment( EquipSlot.PROTECTOR );
			int protectorAdd = protectorItemEntity?.HpAdd ?? 0;
			var equipments = new IBulletSource[]
			{
				GetEquipment(EquipSlot.PROTECTOR),
				GetEquipment(EquipSlot.COLLAR),
				GetEquipment(EquipSlot.WEAPON_CENTER),
				GetEquipment(EquipSlot.WEAPON_LEFT),
				GetEquipment(EquipSlot.WEAPON_RIGHT),
			};
			// Master上は百分率で与えられているので、最終値算出の際は100で除算している
			ModUtils.GetParams_ADD_RATIO( MmMod.ProcessType.ADD_MAX_HP, MmMod.ProcessType.MAX_HP_RATIO, out var sumAdd, out var sumRatio, equipments );
			// Ratio mods apply to base plus protector plus flat mod HP. With base 200, protector
			// HpAdd 20, mod add 30 and ratio 10: valHpAdd is 250, hpRatioAdd is floor(30 + 25) =
			// 55, and the result is 200 + 20 + 55 = 275.
			float valHpAdd = baseHp + protectorAdd + sumAdd;
			int hpRatioAdd = Mathf.FloorToInt( sumAdd + valHpAdd * sumRatio / 100f );
			return baseHp + protectorAdd + hpRatioAdd;
		}

		private int GetMaxHpAsEnemy()
		{
			// Enemies use the master HpMax as is.
			return MasterManager.Enemies.Find(m_characterId).HpMax;
		}

		public float RushPower;

		/// <summary>
		/// Hp is clamped at 0, so exactly 0 means dead.
		/// </summary>
		public bool IsDead()
		{
			return Hp <= 0;
		}

		[SerializeField]
		private ulong m_entityId = Utils.RandomUInt64();

		[SerializeField]
		private string m_characterId;

		[SerializeField]
		private string m_name;

		[SerializeField]
		private CharacterClass m_characterClass;

		[SerializeField]
		private int m_hp;

		[SerializeField]
		private int m_exp;

		[SerializeField]
		private int m_skillPoint;

		[SerializeField]
		private int m_additionalLevelCap;

		/// <summary>
		/// One item entity id per EquipSlot index; 0 means the slot is empty.
		/// </summary>
		[SerializeField]
		private ulong[] m_equipments;

		/// <summary>
		/// Items created for this character that are not in the inventory. GetEquipment searches
		/// here before the inventory, and the sude item lives here.
		/// </summary>
		[SerializeField]
		private List<ItemEntity> m_unmanagedItems;

		/// <summary>
		/// Base agility. A value of 0 makes GetSpeed return 0 and GetSpeedRatio return 1 without
		/// caching.
		/// </summary>
		[SerializeField]
		private float m_speed;

		// 装備中のアイテム枠
		[SerializeField]
		private string[] m_equipmentDisposableItems;
		// BADCONDITIONの追加
		private List<ConditionType> m_condition = new List<ConditionType>();

		/// <summary>
		/// Not marked for serialization; OnAfterDeserialize creates an empty list when it is null.
		/// </summary>
		private List<BuffEntity> m_buffs;

		/// <summary>
		/// Not serialized, so OnAfterDeserialize restores it from m_characterClass.
		/// </summary>
		private GetMaxHpDelegate m_getMaxHpDelegate;

		private MmCharacter.Param _mmCharacter;

		/// <summary>
		/// The cache flags start true so the first read computes a value.
		/// </summary>
		private bool m_dirtyHpMax = true;
		private int m_cacheHpMax;
		[NonSerialized]
		private List<Action> m_observersDirty = new List<Action>();

		private bool m_dirtySpeed = true;
		private float m_cacheSpeed;
		private bool m_dirtySpeedRatio = true;
		private float m_cacheSpeedRatio;
		private bool m_dirtyFreezing = true;
		private bool m_cacheFreezing;
		private bool m_dirtyDodgeCoolingTime = true;
		private float m_cacheDodgeCoolingTime;

		[NonSerialized]
		private List<Action<BuffEntity>> m_buffAddListeners = new List<Action<BuffEntity>>();

		[NonSerialized]
		private List<Action<BuffEntity>> m_buffRemoveListeners = new List<Action<BuffEntity>>();
		/// <summary>
		/// Equip and Unequip cast items to this interface, so every equipped item must implement
		/// it.
		/// </summary>
		protected internal interface IItemOwnership
		{
			void SetOwner( CharacterEntity newOwner );
			CharacterEntity GetOwner();
		}
		/// <summary>
		/// Private, so code outside the class builds instances only through the factories or the
		/// serializer.
		/// </summary>
		private CharacterEntity() { }

		public static CharacterEntity CreateAsDog( string characterId, bool obtain )
		{
			var dog = MasterManager.Characters.Find( characterId );
			var entity = new CharacterEntity()
			{
				m_characterId = characterId,
				m_characterClass = CharacterClass.DOG,
				m_equipments = new ulong[(int)EquipSlot.MAX],
				m_unmanagedItems = new List<ItemEntity>(),
				m_speed = dog.BaseAgility,
				m_buffs = new List<BuffEntity>(),
			};
			// The delegate must be set before GetMaxHp, which would otherwise return 1. HP is
			// filled here, before any equipment is attached.
			entity.m_getMaxHpDelegate = entity.GetMaxHpAsDog;
			entity.m_hp = entity.GetMaxHp();
			entity.m_equipmentDisposableItems = new string[(int)DisposableItemSlot.MAX];
			entity.m_condition = new List<ConditionType>();

			// Each starting item is kept in the unmanaged list before Equip, so GetEquipment can
			// resolve its id without the inventory.
			if(!string.IsNullOrEmpty(dog.BaseWeapon1))
			{
				var weapon = new ItemEntity(dog.BaseWeapon1);
				entity.m_unmanagedItems.Add(weapon);
				entity.Equip(EquipSlot.WEAPON_CENTER, weapon);

			}
			if(!string.IsNullOrEmpty(dog.BaseWeapon2))
			{
				var weapon = new ItemEntity(dog.BaseWeapon2);
				entity.m_unmanagedItems.Add(weapon);
				entity.Equip(EquipSlot.WEAPON_LEFT, weapon);
			}
			if(!string.IsNullOrEmpty(dog.BaseWeapon3))
			{
				var weapon = new ItemEntity(dog.BaseWeapon3);
				entity.m_unmanagedItems.Add(weapon);
				entity.Equip(EquipSlot.WEAPON_RIGHT, weapon);
			}
			if(!string.IsNullOrEmpty(dog.BaseProtectorBody))
			{
				var weapon = new ItemEntity(dog.BaseProtectorBody);
				entity.m_unmanagedItems.Add(weapon);
				entity.Equip(EquipSlot.PROTECTOR, weapon);
			}
			if(!string.IsNullOrEmpty(dog.BaseProtectorCollar))
			{
				var weapon = new ItemEntity(dog.BaseProtectorCollar);
				entity.m_unmanagedItems.Add(weapon);
				entity.Equip(EquipSlot.COLLAR, weapon);
			}
			if(!string.IsNullOrEmpty(dog.BaseProtectorAcce1))
			{
				var weapon = new ItemEntity(dog.BaseProtectorAcce1);
				entity.m_unmanagedItems.Add(weapon);
				entity.Equip(EquipSlot.ACCESSORY_1, weapon);
			}
			if(!string.IsNullOrEmpty(dog.BaseProtectorAcce2))
			{
				var weapon = new ItemEntity(dog.BaseProtectorAcce2);
				entity.m_unmanagedItems.Add(weapon);
				entity.Equip(EquipSlot.ACCESSORY_2, weapon);
			}

			//スデアイテム作成
			var sudeItem = new ItemEntity(s_sudeItemId);
			// Kept unequipped; GetEquipment returns it for empty weapon slots when sudeIsNull is
			// false, and ObtainUnmanagedItems leaves it in the list.
			entity.m_unmanagedItems.Add(sudeItem);

			entity.SetName( dog.PublicName );
			if( obtain )
			{
				// Moves the starting items into the inventory; equipped ids keep resolving through
				// it.
				entity.ObtainUnmanagedItems();
			}
			// Equip already raised the flags, but this also covers a dog with no starting items,
			// so the HP taken before equipping is not reused as the cached max.
			entity.SetDirty();
			return entity;
		}

		public static CharacterEntity CreateAsEnemy(string enemyId)
		{

			var enemy = MasterManager.Enemies.Find(enemyId);
			var entity = new CharacterEntity()
			{
				m_characterId = enemyId,
				m_characterClass = CharacterClass.ENEMY,
				m_equipments = new ulong[(int)EquipSlot.MAX_ENEMY_ACT],
				m_unmanagedItems = new List<ItemEntity>(),
				m_speed = FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") != 0 ? enemy.Agility * 1.2f : enemy.Agility,
				m_buffs = new List<BuffEntity>(),
			};
			entity.m_getMaxHpDelegate = entity.GetMaxHpAsEnemy;
			entity.m_hp = entity.GetMaxHp();
			entity.m_equipmentDisposableItems = new string[(int)DisposableItemSlot.MAX];
			entity.m_condition = new List<ConditionType>();

			// Act index i goes to slot i; an empty act id leaves that slot at 0.
			for (int i = 0; i < enemy.ActIds.Count; i++)
			{
				var actId = enemy.ActIds[i];
				if (!string.IsNullOrEmpty(actId))
				{
					var enemyAct = new EnemyActEntity(actId);
					entity.m_unmanagedItems.Add(enemyAct);
					entity.Equip((EquipSlot)i, enemyAct);
				}
			}

			entity.SetName(enemy.Name);
			entity.SetDirty();
			return entity;
		}

		public void ObtainUnmanagedItems()
		{
			// Only runs on a non-empty list. Every non-null item except the sude item goes to the
			// inventory, and the list is then left holding just the sude item (the last one seen).
			if( m_unmanagedItems != null &&
				m_unmanagedItems.Count > 0 )
			{
				ItemEntity sudeItem = null;
				foreach(var item in m_unmanagedItems)
				{
					if( item != null )
					{
						if(item.ItemId != s_sudeItemId)
						{
							InventoryManager.Instance.SendToInventory(item);
						}
						else
						{
							sudeItem = item;
						}
					}
				}

				//スデアイテム一時リスト追加
				m_unmanagedItems.Clear();
				if(sudeItem != null)
				{
					m_unmanagedItems.Add(sudeItem);
				}
			}
		}

		public void SetName(string newName)
		{
			m_name = newName;
		}

		/// <summary>
		/// valueの変更度に呼ぶ。
		/// </summary>
		public void SetDirty()
		{
			// Every cached value is recomputed on its next read.
			m_dirtyHpMax = true;
			m_dirtySpeed = true;
			m_dirtySpeedRatio = true;
			m_dirtyFreezing = true;
			m_dirtyDodgeCoolingTime = true;

			// 通知
			for( int i = m_observersDirty.Count - 1; i >= 0; i-- )
			{
				// The walk runs backwards so RemoveAt does not skip entries. An observer is
				// dropped without being called when its delegate has no target (a static method)
				// or its target is a destroyed MonoBehaviour, which Unity's overloaded == treats
				// as null.
				var e = m_observersDirty[i];
				var needRemove = true;
				if( e.Target != null )
				{
					if( !( e.Target is MonoBehaviour ) || (MonoBehaviour)e.Target != null )
					{
						e();
						needRemove = false;
					}
				}

				if( needRemove )
				{
					m_observersDirty.RemoveAt( i );
				}
			}
		}

		public void AddDirtyObserver( Action observer )
		{
			// No duplicate check; an observer added twice is called twice.
			m_observersDirty.Add( observer );
		}

		//──────────────
		// 行動速度
		//──────────────

		public float GetSpeed()
		{
			if( m_speed == 0 ){ return 0; }
			// Example: base 100, mod add 10, mod ratio 20 and a SPEED buff param of -30 give ratio
			// -10; k = 110 × -10 / 100 = -11, so the speed is 99.
			if( !m_dirtySpeed ){ return m_cacheSpeed; }

			// Only the protector and collar count toward speed mods.
			m_dirtySpeed = false;

			// 装備で増えるものを取得
			var equipments = new IBulletSource[]
			{
				GetEquipment(EquipSlot.PROTECTOR),
				GetEquipment(EquipSlot.COLLAR),
			};
			// Master上は百分率で与えられているので、最終値算出の際は100で除算している
			ModUtils.GetParams_ADD_RATIO( MmMod.ProcessType.ADD_SPEED, MmMod.ProcessType.SPEED_RATIO, out var sumAdd, out var sumRatio, equipments );

			// 状態異常の増減
			foreach( var e in m_buffs )
			{
				// Buffs can only shift the percentage, not the flat amount.
				switch( e.MmBuff.ProcessType )
				{
					case MmBuff.ProcessType.SPEED:
						// 割合蓄積
						sumRatio += e.MmBuff.GetParam(0);
						break;
				}
			}
			// HP半分以下の増加。
			if( Hp <= Mathf.FloorToInt( GetMaxHp() / 2 ) )
			{
				// This bonus is why the Hp setter dirties the speed caches when HP crosses half.
				sumRatio += ModUtils.GetParams_Sum( MmMod.ProcessType.SPEED_UP_HP_LESS_THAN_HALF, 0, equipments );
			}

			// 割合を乗算
			var k = ( m_speed + sumAdd ) * sumRatio / 100f;

			m_cacheSpeed = m_speed + sumAdd + k;
			return m_cacheSpeed;
		}

		/// <summary>
		/// 標準 = 1
		/// </summary>
		/// <returns></returns>
		public float GetSpeedRatio()
		{
			// Any FREEZE buff forces 0; otherwise the ratio is computed against base speed, so 99
			// over 100 gives 0.99.
			if( m_speed == 0 ){ return 1; }
			if( !m_dirtySpeedRatio ){ return m_cacheSpeedRatio; }
			m_dirtySpeedRatio = false;

			// 凍結なら 0
			var IsFreeeze = false;
			foreach( var e in m_buffs )
			{
				if( e.MmBuff.ProcessType == MmBuff.ProcessType.FREEZE )
				{
					IsFreeeze = true;
					break;
				}
			}

			if( IsFreeeze )
			{
				m_cacheSpeedRatio = 0;
			}
			else
			{
				var speed = GetSpeed();
				m_cacheSpeedRatio = speed / m_speed;
			}

			return m_cacheSpeedRatio;
		}
		public bool IsFreezing()
		{
			// Same FREEZE scan as GetSpeedRatio, cached on its own flag.
			if( !m_dirtyFreezing ){ return m_cacheFreezing; }
			m_dirtyFreezing = false;
			var freezed = false;
			foreach( var e in m_buffs )
			{
				if( e.MmBuff.ProcessType == MmBuff.ProcessType.FREEZE )
				{
					freezed = true;
					break;
				}
			}
			m_cacheFreezing = freezed;
			return m_cacheFreezing;
		}

		public float DodgeCoolingTime
		{
			get
			{
				// The base constant minus what ModUtils derives from QUICK_DODGE mods on the
				// protector, collar and three weapon slots (accessories excluded), clamped to no
				// less than 0.
				if( !m_dirtyDodgeCoolingTime ){ return m_cacheDodgeCoolingTime; }
				m_dirtyDodgeCoolingTime = false;

				// アジリティ増減
				float baseTime = Const.Get( "DODGE_COOLING_TIME" );

				// 装備で増減した場合
				float adjustedWithAgility = ModUtils.GetParam_AddByPercentage
				(
					MmMod.ProcessType.QUICK_DODGE,
					baseTime,
					GetEquipment(EquipSlot.PROTECTOR) ?? null,
					GetEquipment(EquipSlot.COLLAR) ?? null,
					GetEquipment(EquipSlot.WEAPON_CENTER) ?? null,
					GetEquipment(EquipSlot.WEAPON_LEFT) ?? null,
					GetEquipment(EquipSlot.WEAPON_RIGHT) ?? null
				);
				m_cacheDodgeCoolingTime = Mathf.Clamp( baseTime - adjustedWithAgility, 0, float.MaxValue );
				return m_cacheDodgeCoolingTime;
			}
		}
		//──────────────
		// 経験値
		//──────────────

		public int Level => ConvertExpToLevel();

		public int ConvertExpToLevel()
		{
			// The level comes from the character master's level type and the level table, clamped
			// to 1..LevelMax.
			var x = MasterManager.Characters.Find( m_characterId );
			return Mathf.Clamp( MasterManager.Levels.GetLevel( x.LevelType, m_exp ), 1, LevelMax );
		}

		public void AddExp( int exp, int useMetafin = -1 )
		{
			// Experience is ignored entirely during the first quest.
			if (DungeonManager.IsFirstQuest()) { return; }

			// Raising the flags before m_exp changes makes the first GetMaxHp in the loop below
			// use the new level.
			SetDirty();

			// A positive useMetafin replaces the computed starting level; if it is at or above the
			// new level, no level-up runs.
			var currorentLevel = ( useMetafin > 0 ) ? useMetafin : ConvertExpToLevel();

			var maxExp = Mathf.FloorToInt( MasterManager.SystemConsts.Find( "DOGS_EXP_MAX" ).Value );
			// Experience is clamped to 0..DOGS_EXP_MAX, so a negative amount can lower it but
			// never below zero.
			m_exp = Mathf.Clamp( m_exp + exp, 0, maxExp );

			var nextLevel = ConvertExpToLevel();
			if ( currorentLevel < nextLevel)
			{
				// V4 レベルアップ時にも回復しておく
				while (currorentLevel < nextLevel) 
				{
					currorentLevel++;
					m_hp = GetMaxHp();
					if (MenuManager.Instance != null && GameManager.GetPlayerGameObject(0) != null)
					{
						MenuManager.Instance.SetLevelUpHud();
						// V4 LvUp時にSEを入れる
						SoundManager.Instance.PlaySe("LEVEL_UP", SoundManager.SeType.COMMON);
						MenuManager.Instance.UpdateDisposbaleItemuHud();
					}
				}
			}
		}

		public void ZeroClearExp()
		{
			// Does not call SetDirty, so the cached max HP keeps the old level until something
			// else raises the flags.
			m_exp = 0;
		}
		private int GetGrowth(int nextLevel, int baseValue, float avgGrouth, int currentValue )
		{
			var max = Mathf.FloorToInt( ( nextLevel - 1 ) * avgGrouth + baseValue );
			var middle = Mathf.FloorToInt( ( nextLevel - 1 ) * avgGrouth * 0.9f + baseValue );
			var valRandom = UnityEngine.Random.Range( currentValue, max + 1 ); //minは含まれるのでmaxは+1しておく
			var result = ( valRandom < middle ) ? middle : valRandom;
			return result - currentValue;
		}
		
		//──────────────
		// 装備
		//──────────────
		/// <summary>
		/// 装備アイテムを取得する
		/// [sudeIsNull]
		/// </summary>
		/// <param name="slot"></param>
		/// <param name="sudeIsNull"></param>
		/// <returns></returns>
		public ItemEntity GetEquipment(EquipSlot slot, bool sudeIsNull = true )
		{
			// An id of 0 means empty. For weapon slots 0 to 2 with sudeIsNull false, it returns
			// the sude item from the unmanaged list, or null.
			var itemId = m_equipments[(int)slot];
			if( itemId == 0 )
			{
				if(( int )slot <= (int)EquipSlot.WEAPON_RIGHT && !sudeIsNull)
                {
					ItemEntity sudeEntity = null;
					foreach( var item in m_unmanagedItems )
                    {
						if (item == null) { continue; }
						if(item.ItemId == s_sudeItemId)
                        {
							sudeEntity = item;
                        }
                    }
					return sudeEntity;
				}

				return null;
			}

			// 一時アイテム
			if( m_unmanagedItems != null &&
				m_unmanagedItems.Count > 0 )
			{
				// Unmanaged items are matched by entity id before falling back to the inventory.
				var e = m_unmanagedItems.Count;
				for( int i = 0; i < e; ++i )
				{
					var entity = m_unmanagedItems[i];
					if( itemId == entity.EntityId )
					{
						return entity;
					}
				}
			}

			// ここでは保護しないので、null の可能性はある
			return InventoryManager.Instance.GetInventoryItem( itemId );
		}

		public ulong GetEquipmentId( EquipSlot slot )
		{
			// Raw stored id, 0 when empty; no lookup.
			return m_equipments[( int )slot];
		}

		public void Equip( EquipSlot slot, ItemEntity item )
		{
			// A null item is treated as an unequip.
			if( item == null )
			{
				Unequip( slot );
				return;
			}

			// 現在の持ち主チェック
			if( ( ( IItemOwnership )item ).GetOwner() != null )
			{
				return;
			}

			// 外す
			var prevItem = GetEquipment( slot, true );
			( ( IItemOwnership )prevItem )?.SetOwner( null );

			m_equipments[( int )slot] = item.EntityId;

			// 持ち主を記憶
			( ( IItemOwnership )item ).SetOwner( this );

			//装備しましたのお知らせ（初めて装備したのかチェック)
			item.EquipNotification();

			SetDirty();
		}

		public void Unequip( EquipSlot slot )
		{
			// An empty slot returns before SetDirty, so observers are not notified.
			if( m_equipments[( int )slot] == 0 ){ return; }

			// 外す
			var prevItem = GetEquipment( slot, true );
			( ( IItemOwnership )prevItem )?.SetOwner( null );

			m_equipments[( int )slot] = 0;
			SetDirty();
		}

		//──────────────
		// 装備中の消費アイテム
		//──────────────
		public void EquipDisposableItem( DisposableItemSlot slot, string disposableItemId )
		{
			// Null or empty ids are ignored; clearing a slot goes through UnEquipDisposableItem.
			if( string.IsNullOrEmpty( disposableItemId ) ){ return; }
			m_equipmentDisposableItems[( int )slot] = disposableItemId;
		}
		public string GetEquipDisposableItemId( DisposableItemSlot slot )
		{
			return m_equipmentDisposableItems[( int )slot];
		}

		public void UnEquipDisposableItem( DisposableItemSlot slot )
		{
			m_equipmentDisposableItems[( int )slot] = "";
		}
		public void AddBadCondition( string buffId )
		{
			var badCondition = ConvertBuffToBadConditionID( buffId );

			// Buffs that map to no condition are not tracked.
			if( badCondition == ConditionType.NONE ){ return; }

			// Each condition type is stored once, and the debuff counter only counts its first
			// addition.
			if( !m_condition.Contains( badCondition ) ) 
			{ 
				m_condition.Add( badCondition );
				DungeonManager.AddDebuffCount();
			}
		}

		public void ClearBadCondition( string buffId )
		{
			// Removes every entry of the mapped type; an unmapped id maps to NONE, which is never
			// stored, so nothing is removed.
			var badCondition = ConvertBuffToBadConditionID( buffId );
			if ( m_condition == null ) { return; }
			if( m_condition.Count == 0 ){ return; }

			for( int i = m_condition.Count - 1; i >= 0; i-- )
			{
				if ( badCondition == m_condition[i] )
				{
					m_condition.RemoveAt( i );
				}
			}
		}

		public void HealBadCondition( ConditionType type )
		{
			var buffId = ConvertBadConditionToBuffID( type );
			if ( string.IsNullOrEmpty( buffId ) ) { return; }


			for( int i = m_buffs.Count - 1; i >= 0; i-- )
			{
				var buff = m_buffs[i];
				// Substring match, so every buff whose id contains the base id is removed.
				// Listeners see each buff before it leaves the list.
				if ( buff.BuffId.Contains( buffId ) )
				{
					CallBuffListeners( m_buffRemoveListeners, buff );
					m_buffs.RemoveAt( i );
					SetDirty();
				}
			}
			ClearBadCondition( buffId );
		}

		private ConditionType ConvertBuffToBadConditionID( string buffId )
		{
			// Checked in this order by substring, and the first match wins.
			if ( buffId.Contains( "BF_DOT_FIRE" ) ) { return ConditionType.BURNING; }
			if ( buffId.Contains( "BF_FREEZE" ) ) { return ConditionType.FREEZE; }
			if ( buffId.Contains( "BF_DOT_POISON" ) ) { return ConditionType.POISON; }
			if ( buffId.Contains( "BF_SLOW" ) ) { return ConditionType.SLOW; }

			return ConditionType.NONE;
		}

		private string ConvertBadConditionToBuffID( ConditionType type )
		{
			// NONE and MAX map to an empty string, which makes HealBadCondition return early.
			if ( type == ConditionType.BURNING ) { return "BF_DOT_FIRE"; }
			if ( type == ConditionType.FREEZE ) { return "BF_FREEZE"; }
			if ( type == ConditionType.POISON ) { return "BF_DOT_POISON"; }
			if ( type == ConditionType.SLOW ) { return "BF_SLOW"; }

			return "";
		}

		public List<ConditionType> GetBadCondition()
		{
			// Returns the live list, so changes a caller makes alter this character's state.
			return m_condition;
		}

		//状態異常やバフの種類毎に、コメントを設定
		private void SetBuffComment(string buffId)
		{
			UiUtils.ColorType colorType = UiUtils.ColorType.NORMAL;

			//プレイヤー犬の場合のみ
			if (m_characterClass == CharacterClass.DOG)
			{
				string comment = "";

				//攻撃力ブースト
				if (buffId == "BF_INCREASE_DAMAGE_LV1" || buffId == "BF_INCREASE_DAMAGE_LV2" || buffId == "BF_INCREASE_DAMAGE_LV3")
				{
					comment = UiUtils.GetTextMessageMaster("TRAP_EFFECT_POPUP_ATK_BOOST");
				}
				//防御力ブースト
				else if (buffId == "BF_REDUCE_DAMAGE_LV1" || buffId == "BF_REDUCE_DAMAGE_LV2" || buffId == "BF_REDUCE_DAMAGE_LV3")
				{
					comment = UiUtils.GetTextMessageMaster("TRAP_EFFECT_POPUP_DEF_BOOST");
				}
				//素早さスピードアップ
				else if (buffId == "BF_SPEED_UP_LV1" || buffId == "BF_SPEED_UP_LV2" || buffId == "BF_SPEED_UP_LV3")
				{
					comment = UiUtils.GetTextMessageMaster("TRAP_EFFECT_POPUP_SPD_BOOST");
				}
				//オモチャスピードアップ
				else if (buffId == "BF_SPEED_UP_LV1_TOY")
				{
					comment = UiUtils.GetTextMessageMaster("TRAP_EFFECT_POPUP_ALL_BOOST");
					colorType = UiUtils.ColorType.PINK;
				}

				//コメントが入っていた場合
				if (comment != "")
				{
					var targetObj = GameManager.GetPlayerGameObject(0);
					MenuManager.Instance.CreateStringPopup(targetObj, comment, colorType);
				}
			}
		}

		public BuffEntity AddBuff( string buffId, bool byLottery, bool useItem = false )
		{
			//自分にかけたバットコンディションとパッシブアビリティが掛かったデオドランド相殺判定がある場合は相殺される。
			var addConditionType = ConvertBuffToBadConditionID(buffId);
			//プレイヤー犬の場合のみ
			if(m_characterClass == CharacterClass.DOG && addConditionType != ConditionType.NONE)
			{
				//無敵だったら状態異常が掛からない
				if((Brain as DogBrain).IsInvincible()) { return null; }
				//耐性アイテムが発動しているかを判定し、消費アイテムを消費する処理
				if(UseEquipedDisposableItem(addConditionType)) { return null; }
			}

			BuffEntity buff = null;
			var mm = MasterManager.Buffs.Find( buffId );
			// Random.Range on ints excludes 100, so a probability of 30 succeeds on rolls 0 to 29
			// (30%), and 100 always succeeds.
			if( !byLottery || mm.Probability > UnityEngine.Random.Range( 0, 100 ) )
			{
				// 同じProcessTypeは消す。
				for( int i = m_buffs.Count - 1; i >= 0; i-- )
				{
					if( m_buffs[i].MmBuff.ProcessType == mm.ProcessType )
					{
						CallBuffListeners( m_buffRemoveListeners, m_buffs[i] );
						m_buffs.RemoveAt( i );
					}
				}

				// 差し替え
				buff = new BuffEntity( buffId );
				m_buffs.Add( buff );
				CallBuffListeners( m_buffAddListeners, buff );
				//コメント表示
				AddBadCondition( buffId );

				// useItem suppresses only the popup; the condition is still recorded.
				if(!useItem)
                {
					SetBuffComment(buffId);
                }
			}
			// Runs even when the roll fails and null is returned.
			SetDirty();

			return buff;
		}

		public void UpdateBuffRemainingTime( float dt )
		{
			for( int i = m_buffs.Count - 1; i >= 0; i-- )
			{
				var buff = m_buffs[i];
				// Once the remaining time reaches 0, the buff's condition entry is cleared and
				// remove listeners run before removal.
				buff.TimeRemaining -= dt;

				if( buff.TimeRemaining <= 0 )
				{
					ClearBadCondition(buff.BuffId);
					CallBuffListeners( m_buffRemoveListeners, buff );
					m_buffs.RemoveAt( i );
					SetDirty();
				}
			}
		}

		private bool UseEquipedDisposableItem(ConditionType type)
        {
			string itemId = "";
			// 上部
			var isProofItemInUp = IsDebuffProofItem(GetEquipDisposableItemId(DisposableItemSlot.UP), type);
			// 下部
			var isProofItemInDown = IsDebuffProofItem(GetEquipDisposableItemId(DisposableItemSlot.DOWN), type);
			bool _isUseItem = false;
			//不利な状態異常に対する耐性アイテムを装備しているかの判定
			if (isProofItemInUp || isProofItemInDown)
			{
				DisposableItemSlot slot;
				if (isProofItemInUp){ slot = DisposableItemSlot.UP; }
				else{ slot = DisposableItemSlot.DOWN; }
				itemId = GetEquipDisposableItemId(slot);
				//装備の所持数判定＆回復アイテム判定
				if (InventoryManager.Instance.GetStackInventoryCount(itemId) >= 1 && InventoryManager.Instance.CheckHealItem(itemId))
				{
					//1個分アイテム消費処理
					InventoryManager.Instance.GetStackInventoryItem(itemId);
					//状態異常掛からないので結果としては使っていないが、
					//有効にしているデオドランドを使っている演出が欲しいので、使用判定をtrueにしておく。
					_isUseItem = true;

					//コメントを設定して表示
					var _comment = UiUtils.GetTextMessageMaster("ITEM_EFFECT_POPUP_FREEZE_HEAL");
					var targetObj = GameManager.GetPlayerGameObject(0);
					MenuManager.Instance.CreateStringPopup(targetObj, _comment, UiUtils.ColorType.PINK);
				}
			}

			return _isUseItem;
		}

		/// <summary>
		/// 特定のアイテムを指定した、状態異常耐性持ちのアイテムかを判定。
		/// </summary>
		/// <param name="ItemId"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		private bool IsDebuffProofItem(string ItemId, ConditionType type)
        {
			// Only FREEZE has a proof item, so every other condition returns false. The map is
			// rebuilt on each call.
			Dictionary<ConditionType, string> dictBadConditionAndProofItem = new Dictionary<ConditionType, string>();
			dictBadConditionAndProofItem.Add(ConditionType.FREEZE, "DOID_EXTEND_ITEM_013");

			bool _isProofItem = false;
			// ItemIdに入っている防具が、付与する状態異常耐性を持つかどうかを判定
			if (dictBadConditionAndProofItem.ContainsKey(type) && dictBadConditionAndProofItem[type] == ItemId)
            {
				_isProofItem = true;
            }
			return _isProofItem;
        }

		public void ClearBuffs()
		{
			// Remove listeners see every buff before the list and the condition list are cleared.
			for( int i = m_buffs.Count - 1; i >= 0; i-- )
			{
				CallBuffListeners( m_buffRemoveListeners, m_buffs[i] );
			}
			m_buffs.Clear();
			m_condition?.Clear();
			SetDirty();
		}

		public void RegisterBuffListener( Action<BuffEntity> addObserver, Action<BuffEntity> removeObserver )
		{
			// Add and remove observers are stored in separate lists, so they must be unregistered
			// as the same pair.
			m_buffAddListeners.Add( addObserver );
			m_buffRemoveListeners.Add( removeObserver );
		}

		public void UnregisterBuffListener( Action<BuffEntity> addObserver, Action<BuffEntity> removeObserver )
		{
			// List.Remove drops only the first matching entry.
			if( m_buffAddListeners.Contains( addObserver ) ){ m_buffAddListeners.Remove( addObserver ); }
			if( m_buffRemoveListeners.Contains( removeObserver ) ){ m_buffRemoveListeners.Remove( removeObserver ); }
		}

		private void CallBuffListeners( List<Action<BuffEntity>> listeners, BuffEntity buff )
		{
			// Unlike dirty observers, static or destroyed-target listeners are skipped here but
			// never removed.
			for( int i = listeners.Count - 1; i >= 0; i-- )
			{
				var e = listeners[i];
				if( e.Target != null )
				{
					if( !( e.Target is MonoBehaviour ) || (MonoBehaviour)e.Target != null )
					{
						e( buff );
					}
				}
			}
		}

		public void Reset()
		{
			// Uses the cached max if no flag is raised, then resets each slot in the array (7 for
			// dogs, 10 for enemies) and clears buffs.
			m_hp = GetMaxHp();
			for( int i = 0; i < m_equipments.Length; ++i )
			{
				var entity = GetEquipment( ( EquipSlot )i );
				if( entity != null ){ entity.Reset(); }
			}

			// バフのリセット
			ClearBuffs();
		}

		//──────────────
		// セーブ・ロード
		//──────────────
		void ISerializationCallbackReceiver.OnBeforeSerialize()
		{
		}

		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			// Delegates, the buff list and caches are not serialized, so they are rebuilt here; an
			// unknown class throws.
			if( m_getMaxHpDelegate == null )
			{
				switch( m_characterClass )
				{
					case CharacterClass.DOG:	m_getMaxHpDelegate = GetMaxHpAsDog; break;
					case CharacterClass.ENEMY:	m_getMaxHpDelegate = GetMaxHpAsEnemy; break;
					default:					throw new NotImplementedException( m_characterClass.ToString() );
				}
			}

			if( m_buffs == null )
			{
				m_buffs = new List<BuffEntity>();
			}

			SetDirty();

		}

		/// <summary>
		/// Item id used both to create the sude item and to recognise it by ItemId in GetEquipment
		/// and ObtainUnmanagedItems.
		/// </summary>
		private static string s_sudeItemId = "VWID_C_MAME_CANNON";
	}
}
