using Dogs.Master;
using UnityEngine;
using Rewired;

namespace Dogs.Master
{
	/// <summary>
	/// 犬の種類
	/// </summary>
	public enum DogType
	{
		/// <summary>
		/// NONE is 0, so an unset field reads as no dog.
		/// </summary>
		NONE = 0,
		SHIBA = 1,
		DOBERMAN = 2,
		BULLDOG = 3,
		LABRADOR = 4,
		CHIHUAHUA = 5,
		_NULL = NONE,
	}

	/// <summary>
	/// クエストの難易度
	/// </summary>
	public enum QuestDifficulty
	{
		/// <summary>
		/// Numbers rise in the order the difficulties are listed.
		/// </summary>
		EASY = 0,
		NORMAL = 1,
		HARD = 2,
		PURGATORY = 3,
		RAGNAROK = 4,
	}

	/// <summary>
	/// Values are numbered explicitly, so reordering members in source keeps each stored number.
	/// </summary>
	public enum ItemType
	{
		/// <summary>
		/// 武器
		/// </summary>
		WEAPON = 0,
		/// <summary>
		/// 防具
		/// </summary>
		PROTECTOR = 1,
		/// <summary>
		/// 首輪
		/// </summary>
		COLLAR = 2,
		/// <summary>
		/// アクセサリ
		/// </summary>
		ACCESSORY = 3,
		/// <summary>
		/// 使い捨て道具
		/// </summary>
		DISPOSABLE = 4,
		/// <summary>
		/// 敵行動関連
		/// </summary>
		ENEMY_ACT = 5,
		/// <summary>
		/// イベント用
		/// </summary>
		EVENT = 6,
		/// <summary>
		/// 金
		/// </summary>
		MONEY = 7,
		/// <summary>
		/// その他
		/// </summary>
		OTHER = 8,
		/// <summary>
		/// 頭盔 (head gear: the compare menu shows its plain arrow; no Dogs item has it yet)
		/// </summary>
		CIRCLET = 9,
	}

	/// <summary>
	/// 回復アイテムの効果タイプ
	/// </summary>
	public enum ItemEffectType
	{
		/// <summary>
		/// HP回復.
		/// </summary>
		HP_HEAL = 0,
		/// <summary>
		/// 士気回復.
		/// </summary>
		MOT_HEAL = 1,
		/// <summary>
		/// 攻撃力上昇.
		/// </summary>
		ATK_BOOST = 2,
		/// <summary>
		/// 防御力上昇.
		/// </summary>
		DEF_BOOST = 3,
		/// <summary>
		/// 素早さ（機動力）上昇.
		/// </summary>
		SPD_BOOST = 4,
		/// <summary>
		/// 火傷回復.
		/// </summary>
		BURN_HEAL = 5,
		/// <summary>
		/// 毒回復.
		/// </summary>
		POISON_HEAL = 6,
		/// <summary>
		/// 凍結回復.
		/// </summary>
		FREEZE_HEAL = 7,
		/// <summary>
		/// 機動低下/浸水.
		/// </summary>
		SLOW_HEAL = 8,
		HEAL = HP_HEAL, HP_RECOVERY = HP_HEAL,
	}

	/// <summary>
	/// 回復アイテムの効果対象
	/// </summary>
	public enum ItemEffectTarget
	{
		/// <summary>
		/// HP.
		/// </summary>
		HP = 0,
		/// <summary>
		/// 士気.
		/// </summary>
		MOTIVATION = 1,
		/// <summary>
		/// ステータス.
		/// </summary>
		STATUS = 2,
		/// <summary>
		/// 状態異常.
		/// </summary>
		BAD_STATUS = 3,
	}

	/// <summary>
	/// 武器の種類
	/// </summary>
	public enum WeaponCategoly
	{
		/// <summary>
		/// NOT_WEAPON is 0, the value an unset field takes.
		/// </summary>
		NOT_WEAPON = 0,
		CANNON = 1,
		MACHINEGUN = 2,
		SE = 3,
	}

	/// <summary>
	/// 射撃タイプ
	/// </summary>
	public enum FireType
	{
		/// <summary>
		/// 通常
		/// </summary>
		NORMAL_SHOOTING = 0,
		/// <summary>
		/// ランダム
		/// </summary>
		RANDOM_SHOOTING = 1,
		/// <summary>
		/// 全包囲
		/// </summary>
		RADIAL_SHOOTING = 2,
		/// <summary>
		/// 即時自分
		/// </summary>
		IMMEDIATE_SELF = 3,
		/// <summary>
		/// 即時対象
		/// </summary>
		IMMEDIATE_TARGET = 4,
		NORMAL = NORMAL_SHOOTING,
	}

	/// <summary>
	/// レンジの種類
	/// </summary>
	public enum RangeType
	{
		SINGLE = 0,
		CIRCLE = 1,
	}
}
