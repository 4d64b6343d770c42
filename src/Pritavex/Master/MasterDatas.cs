using System.Collections.Generic;

namespace Pritavex.Master
{
	/// <summary>
	/// 選択対象となる敵またはパーティメンバーの種類.
	/// </summary>
	public enum TargetType
	{
		/// <summary>
		/// 範囲対象なし.
		/// </summary>
		NONE = 0,

		/// <summary>
		/// 範囲対象が自身キャラ.
		/// </summary>
		MYSELF = 1,

		/// <summary>
		/// パーティメンバー指定範囲
		/// </summary>
		PARTY_SINGLE = 2,

		/// <summary>
		/// パーティ全体
		/// </summary>
		PARTY_ALL = 3,

		/// <summary>
		/// パーティの生存メンバー全体
		/// </summary>
		PARTY_WALKING_ALL = 4,

		/// <summary>
		/// 敵メンバー指定範囲.
		/// </summary>
		ENEMY_SINGLE = 5,

		/// <summary>
		/// 敵メンバー全体.
		/// </summary>
		ENEMY_ALL = 6,

		/// <summary>
		/// ユニーク系.
		/// </summary>
		UNIQUE = 7,

		/// <summary>
		/// パーティメンバー(車両)指定範囲.
		/// </summary>
		PARTY_VEHICLE_SINGLE = 8,

		/// <summary>
		/// パーティメンバー(車両)全体.
		/// </summary>
		PARTY_VEHICLE_ALL = 9,

		/// <summary>
		/// パーティメンバー(車両)パーツ部
		/// </summary>
		PARTY_VEHICLE_PARTS = 10,

		/// <summary>
		/// パーティメンバー(車両)砲
		/// </summary>
		PARTY_VEHICLE_GUN = 11,

		/// <summary>
		/// パーティメンバー(車両)機銃
		/// </summary>
		PARTY_VEHICLE_SE = 12,
	}

	/// <summary>
	/// 範囲あり道具の効果範囲の表示型、最終的にどの対象ブロックを選択するかを決める型.
	/// </summary>
	[System.Serializable]
	public enum RangePickType
	{
		/// <summary>
		/// くじ引き.
		/// </summary>
		LOT = 0,

		/// <summary>
		/// 全体
		/// </summary>
		ALL = 1,
	}


	/// <summary>
	/// 範囲あり道具の効果範囲の表示型.
	/// </summary>
	[System.Serializable]
	public enum RangeShapeType
	{
		/// <summary>
		/// 単体.
		/// </summary>
		SINGLE = 0,

		/// <summary>
		/// 全体.
		/// </summary>
		WHOLE_AREA = 1,

		/// <summary>
		/// 円.
		/// </summary>
		CIRCLE_AREA = 2,

		/// <summary>
		/// 扇状攻撃.
		/// </summary>
		SECTOR_AREA = 3,

		/// <summary>
		/// 帯状攻撃.
		/// </summary>
		BELTLIKE_AREA = 4,

		/// <summary>
		/// 迎撃
		/// </summary>
		INTERCEPT = 5,

		/// <summary>
		/// 非武器
		/// </summary>
		NOT_WEAPON = 9,

		/// <summary>
		/// 自動車自殺専用
		/// </summary>
		SUICIDE_BOMB = 10,

		/// <summary>
		/// 歩兵回復機銃専用
		/// </summary>
		RECOVER_MACHINE = 11,

		/// <summary>
		/// 自車全体（自分以外味方範囲あり車両包括回復専用）
		/// </summary>
		FRIENDLY_ARMY_ALL = 12,

		/// <summary>
		/// 自分以外全体（他の味方のみ範囲あり車両包括回復専用）
		/// </summary>
		FRIENDLY_ARMY_OTHER_ME = 13,

	}

	/// <summary>
	/// MAX is 7, the number of attributes before it, and can serve as a count. New attributes go
	/// above MAX.
	/// </summary>
	[System.Serializable]
	public enum AttackAttribute
	{
		PHYSICAL = 0,
		FIRE = 1,
		BEAM = 2,
		LIGHTNING = 3,
		SONIC = 4,
		COLD = 5,
		INSTADEATH = 6,
		MAX,
		/// <summary>Attribute-less (a failed instant death): dealt and shown as plain physical damage.</summary>
		INVALID = PHYSICAL
	}

	/// <summary>
	/// PASSIVE is 0, the value an unset field takes.
	/// </summary>
	public enum UseTiming
	{
		PASSIVE = 0,
		ACTIVE_ONLY_IN_BATTLE = 1,
		ACTIVE_ONLY_OUT_BATTLE = 2,
		ACTIVE_ALWAYS = 3,
	}

	/// <summary>
	/// Numbers differ from RangeShapeType, where FRIENDLY_ARMY_ALL is 12 and not 1. Convert between
	/// the two by name, never by cast.
	/// </summary>
	public enum RangeException
	{
		NONE = 0,

		FRIENDLY_ARMY_ALL = 1,

		FRIENDLY_ARMY_OTHER_ME = 2,
	}

	/// <summary>
	/// Same shape as the interface in Garvaren.Master, but a distinct type. An implementer of one
	/// does not satisfy the other.
	/// </summary>
	public interface IMasterData
	{
		int Count { get; }
	}

	public interface IMasterDataParam
	{
		string Id { get; }
	}

	public interface IItemMaster
	{
		string Id { get; }

		string PublicName { get; }

		string Description { get; }

		string SortName { get; }

		string IconFocusName { get; }

		string IconDefocusName { get; }
	}

	public interface IMessageTextMaster
	{
		string MsgId { get; }

		IReadOnlyList<string> Text { get; }
	}

	/// <summary>
	/// Implicit values 0 to 3 match the first four Garvaren.Master.Language members. There is no
	/// CHN_S here.
	/// </summary>
	public enum Language
	{
		JPN,

		ENG,

		CHN,

		KOR
	}

	// 過去の互換性
	[System.Serializable]
	public enum ProcessType
	{
		/// <summary>
		/// Values run 0 to 62 without gaps and are serialized by number. Append new members from 63
		/// and keep existing numbers.
		/// </summary>
		NONE = 0,


		// [回復系]

		// HP回復系
		KAIFUKU					= 1,	// 回復.
		MANTAN					= 2,	// 万端回復
		FUKKATU					= 3,	// (復活復帰品).
		INUNOESA				= 4,	// (和犬の餌).

		// 状態異常(bio-status)回復系
		NEMURI_KAIFUKU			= 5,	// 睡眠回復.
		MAHI_KAIFUKU			= 6,	// 麻痺回復.
		MOE_KAIFUKU				= 7,	// 燃え回復.
		HIE_KAIFUKU				= 8,	// 冷え回復.
		MEICYUU_KAIFUKU			= 9,	// 命中率回復.
		KAIHI_KAIFUKU			= 10,	// 回避率回復.
		KURUMA_KAIFUKU			= 11,	// 車・クルマ回復.
		DANYAKU_KAIFUKU			= 12,	// 弾薬回復.
		SE_DANYAKU_KAIFUKU		= 13,	// 汎用 機銃弾薬回復


		// [修理系]

		// 破損/大破 修理
		HASON_SYUURI			= 14,	// 破損修理.
		TAIHA_SYUURI			= 15,	// 大破修理.


		// [効果効力発動系]

		// ステータス一時強化系
		GUIN					= 16,	// 「パーティ、どうぐ、品物etc...」で「ダメージを受けたとき、威力を軽減する」効果.
		DAMAGE					= 17,	// 「一定量ダメージを喰らう」効果.
		KOUGEKI_UP				= 18,	// 「攻撃力が上昇する」効果.
		SYUBI_UP				= 19,	// 「守備力が上昇する」効果.
		SUBAYASA_UP				= 20,	// 「素早さが上昇する」効果.
		MEICYUU_UP				= 21,	// 「命中率が上昇する」効果.
		KAIHI_UP				= 22,	// 「回避率が上昇する」効果.


		// [バトル進行変化系]

		// 強制コマンド系
		TEKIYOKE				= 23,	// 「敵にターゲットされやすくなる」効果.
		TEKIYOSE				= 24,	// 「敵の攻撃対象によく選ばれる」効果.
		SKILL_RESET				= 25,	// 「所持スキルがクリアされる」効果.
		// その他
		LV_METAFIN				= 26,	// 「レベル/ステータスが固定される」効果.
		KAIZOU_GOUKIN			= 27,	// 「プレイヤーの改造が抑制される」効果.

		// 敵の動物狩りに成功したときに発動する効果
		WANWAN_GURUME			= 28,	// 「戦闘中にワンワン軍曹が登場する」効果.
		NEFIRIMU_HENNI			= 29,	// 「思わぬタイミングでネフィリムと戦闘開始になる」効果.
		NEFUTEKURI_SETTA		= 30,	// 「素材集めゲームが始まる」効果.


		// [採掘物系]

		INGOT					= 31,	// インゴット.
		KINZOKU_TANCHIKI		= 32,	// 金属探知機
		NEFUTEKU_RADAR			= 33,	// ネフテク・レーダー.
		FLAG_ITEM				= 34,	// (イベント用の強制発生でしか使えない特殊なものではない).


		// (ここから「火力強化」「攻撃砲塔・火力支援タワー」の「サポートタワー」はすべてサポートタワーに統一.)

		// [戦闘技某・砲撃支援攻撃系]

		// 砲撃支援
		RASH					= 35,	// 戦車型の犬ブルドー軍曹が使用可能.
		CANNON_RASH				= 36,	// 大砲型ドーベ
		VULCAN_RASH				= 37,	// 汎用 装備可能 ミニガン/バルカン.
		SE_RASH					= 38,	// 汎用 装備可能 遠隔機銃.
		RENZOKU_HASSYA			= 39,	// **何かと併用** (タイプ2). (射撃制御ユニット)
		HASON_RENZOKU			= 40,	// **何かと併用** (タイプ3).
		KOKETU					= 41,	// スキルに持たせる系　カチンコチン掃射　もしくは　アイスタイム

		// [戦闘技某・特殊攻撃系]

		// 特殊攻撃
		OVER_BLAST				= 42,	// オーバーブラスト　通常の威力の2倍の攻撃を出す代わりにHPが2割減る
		HEADER					= 43,	// ヘッダー
		KAISIN					= 44,	// 回心攻撃.
		W_ENGINE				= 45,	// W・エンジン.


		// **カントリー系**

		// [KO軽]

		ENGINE_HOJYO			= 46,	// エンジン補助効果.
		GEIGEKI					= 47,	// 迎撃効果.
		GEIGEKI_KAIHI			= 48,	// 迎撃・回避効果.
		CANNON_SUPPORT			= 49,	// 火力支援タワー 砲.
		VULCAN_SUPPORT			= 50,	// 火力支援タワー 機銃.
		SE_SUPPORT				= 51,	// 火力支援タワー 遠隔操作式機銃.

		// (味方に適用)
		BEAM_BARRIER			= 52,	// 耐光線ビームバリア (攻撃タワー).
		NETU_BARRIER			= 53,	// 耐火炎バリア (攻撃タワー).
		REIKI_BARRIER			= 54,	// 耐氷弾バリア (攻撃タワー).
		DENKI_BARRIER			= 55,	// 耐電撃バリア (攻撃タワー).
		OTO_BARRIER				= 56,	// 耐音撃バリア (攻撃タワー).
		KAISIN_UP				= 57,	// 回心率UP バリア.


		// [NK]

		DOKU_KAIFUKU			= 58,	// 毒回復.

		KAIHI_IMPLANT			= 59,	// 回避インプラント.
		MEICYUU_IMPLANT			= 60,	// 明中インプラント.
		GRENADE					= 61,	// 手榴弾.
		ANTIAIRCRAFT			= 62,	// 防空システム

	}
}


namespace Pritavex.Master
{
	/// <summary>
	/// Same members as the Garvaren.Master version, except checkpoint rewards use
	/// MmQuestGuide.Reward instead of IRewardMaster.
	/// </summary>
	public interface IQuestGuideMaster
	{
		string QuestId { get; }

		string QuestName { get; }

		string Description { get; }

		IReadOnlyList<ICheckPointMaster> CheckPoints { get; }

		ICheckPointMaster GetCheckPoint( int bit );
	}

	public interface ICheckPointMaster
	{
		int Bit { get; }

		string IndoorScene { get; }

		string IndoorTarget { get; }

		string QuestName { get; }

		string Description { get; }

		string AutoClearSystemFlagName { get; }

		int AutoClearSystemFlagValue { get; }

		IReadOnlyList<MmQuestGuide.Reward> Rewards { get; }
	}
}

namespace Pritavex.Master
{
	/// <summary>
	/// Aiming and firing each pair a count with an interval. This interface does not fix the
	/// interval units.
	/// </summary>
	public interface IAttackRangeParam
	{
		RangeShapeType RangeShapeType { get; }

		float RangeSize { get; }


		RangePickType RangePickType { get; }


		int AimCount { get; }

		bool AimEach { get; }

		float AimInterval { get; }


		int FireCount { get; }

		float FireInterval { get; }

		float RangeDistance { get; }
	}
}
