/*
 * Mod master rows. Each mod id carries a ProcessType naming its effect kind, four numeric
 * parameters, one string parameter, a TableType that links it to MmModRankUpTable's rank-up lists,
 * localized name and description, and a score. The constructor packs the four floats into an array
 * read through GetFloatParam and builds both localized strings.
 */
using System;
using Garvaren.Core;
using Garvaren.Master;
using UnityEngine;

namespace Dogs.Master {
	public class MmMod : MasterData<MmMod.Param>
	{
		[Serializable]
		public class Param : IMasterDataParam {
			public string Id
			{
				get
				{
					return m_modId;
				}
			}

			[SerializeField]	string m_modId;
			[SerializeField]	ProcessType m_processType;
			/// <summary>
			/// Always holds four entries, filled from floatParam1 to floatParam4.
			/// </summary>
			[SerializeField]	float[] m_floatParams;
			[SerializeField]	string m_strParam;
			[SerializeField]	MmModRankUpTable.TableType m_tableType;
			[SerializeField]	LocalizableString m_modName;
			[SerializeField]	LocalizableString m_modDescription;
			[SerializeField]	int m_score;

			public string ModId
			{
				get { return m_modId; }
			}
			public ProcessType ProcessType
			{
				get { return m_processType; }
			}
			/// <summary>
			/// Valid indices are 0 to 3; any other index throws IndexOutOfRangeException.
			/// </summary>
			public float GetFloatParam(int i)
			{
				return m_floatParams[i];
			}
			public string StrParam
			{
				get { return m_strParam; }
			}
			public MmModRankUpTable.TableType TableType
			{
				get { return m_tableType; }
			}
			public LocalizableString ModNamae
			{
				get { return m_modName; }
			}
			public LocalizableString ModDescription
			{
				get { return m_modDescription; }
			}
			public int Score
			{
				get { return m_score; }
			}
			public Param(string modId, ProcessType processType,
				float floatParam1, float floatParam2, float floatParam3, float floatParam4,
				string strParam, MmModRankUpTable.TableType tableType, 
				string modNameJpn, string modNameEng, string modNameChn, string modNameKor, string modNameChn_s,
				string modDescriptionJpn, string modDescriptionEng, string modDescriptionChn, string modDescriptionKor, string modDescriptionChn_s,
				int score) {
				m_modId = modId;
				m_processType = processType;
				m_floatParams = new []{floatParam1, floatParam2, floatParam3, floatParam4};
				m_strParam = strParam;
				m_tableType = tableType;
				// Both localized strings take their columns in the order Jpn, Eng, Chn, Kor,
				// Chn_s.
				m_modName = new LocalizableString(modNameJpn, modNameEng, modNameChn, modNameKor, modNameChn_s);
				m_modDescription = new LocalizableString(modDescriptionJpn, modDescriptionEng, modDescriptionChn, modDescriptionKor, modDescriptionChn_s);
				m_score = score;
			}
		}

		/// <summary>
		/// Unity stores enum fields as their integer value. Adding or reordering members renumbers
		/// the implicit values that follow and changes what already saved rows mean.
		/// </summary>
		public enum ProcessType {
			NONE,
			MAX_HP_RATIO,
			ADD_MAX_HP,
			MAX_VITALITY_RATIO,
			ADD_MAX_VITALITY,
			SPEED_RATIO,
			ADD_SPEED,
			DAMAGE_RATIO,
			ADD_DAMAGE,
			MAGAZINE_CAPACITY_RATIO,
			ADD_MAGAZINE_CAPACITY,
			QUICK_RELOAD,
			QUICK_FIRE,
			LONG_SHOT,
			ACCURATE_SHOT,
			BUFF,
			AOE,
			CURE_OF_TIME,
			WILLPOWER,
			QUICK_DODGE,
			CURE_UP,
			DAMAGE_REDUCTION_RATIO,
			QUICK_COLLAR_ACTION,
			CANNON_RUSH,
			VULCAN_RUSH,
			SE_RUSH,
			GRAND_RUSH,
			FIRE_DAMAGE,
			POISON_DAMAGE,
			LIGHTNING_DAMAGE,
			COLD_DAMAGE,
			BEAM_DAMAGE,
			SPEED_UP_HP_LESS_THAN_HALF,
			SPEED_UP_AFTER_DODGE,
			SPEED_UP_USE_HEAL_ITEM,
			DAMAGE_UP_RATIO_ON_KILL,
			DAMAGE_UP_RATIO_ON_HIT,
			DAMAGE_UP_RATIO_FROM_WANTED,
			DAMAGE_UP_RATIO_HP_FULL,
			DAMAGE_UP_RATIO_HP_LESS_THAN_HALF,
			DAMAGE_REDUCTION_FROM_WANTED,
			NO_DAMAGE_USE_HEAL_ITEM,
			NO_DAMAGE_SOMETIMES,
			BULLET_PENETRATE_ON_HIT,
			ADD_SHOTGUN_ON_HIT,
			IMMEDIATE_RELOAD_ON_HIT,
			HEAL_ON_HIT,
			IMMEDIATE_DODGE,
			EXP_UP,
			/// <summary>
			/// ITEMDROP_RATE_UP is 49, so 50 has no member.
			/// </summary>
			ITEMDROP_RATE_UP,
			/// <summary>
			/// Fixed at 51, so SELF_DESTRUCT through DISAPPEAR follow as 52 to 59 no matter what
			/// comes before.
			/// </summary>
			NAKAMAYOBI = 51,		//	傍呼
			SELF_DESTRUCT,	//	自爆
			INDUCT_EXPLODE,	//	誘導爆発
			RUN_AWAY,		//	逃げる
			DIVE,			//	潜る(水中)
			SURFACE,		//	上昇する(水中)
			HIDE,			//	隠れる(対空砲のみ)
			APPEAR,			//	潜った敵を浮かび上がらせる
			DISAPPEAR,		//	消える
		}
	}
}
