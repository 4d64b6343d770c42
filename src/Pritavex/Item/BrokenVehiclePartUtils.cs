/*
 * Works out vehicle part damage: GetDamagedCondition maps a part's accumulated damage level to one
 * of four conditions through three Const thresholds, and DamagedConditionToDamagedLevel maps a
 * condition back to the lowest level of its band. BrokenLottery picks one part from a list by
 * chained chances, and BrokenDamaged rolls whether a hit adds damage to a part and reports whether
 * its condition changed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pritavex.Core;
using Random = UnityEngine.Random;

namespace Pritavex.Item {
	/// <summary>
	/// 車の部品がどれくらい壊れているか判定する
	/// </summary>
	public static class BrokenVehiclePartUtils {

		/// <summary>
		/// 壊れる感じの確率要素
		/// </summary>
		public static readonly float[] DAMAGE_PROBABILITY = new float[] {
			Const.Get("DAMAGE_PROBABILITY_1"),
			Const.Get("DAMAGE_PROBABILITY_2"),
			Const.Get("DAMAGE_PROBABILITY_3"),
			Const.Get("DAMAGE_PROBABILITY_4"),
			Const.Get("DAMAGE_PROBABILITY_5"),
			Const.Get("DAMAGE_PROBABILITY_6"),
			Const.Get("DAMAGE_PROBABILITY_7"),
			Const.Get("DAMAGE_PROBABILITY_8"),
		};

		public interface IBrokenVhiclePart {
			/// <summary>
			/// 破壊状態を要求する
			/// </summary>
			DamagedCondition RequestDamagedCondition();
			/// <summary>
			/// 修理状態を要求する
			/// </summary>
			void RequestRepair(DamagedCondition condition);
			void AddDamageLevel(int damage);
			string GetName();
			int GetDefense();
			int GetDamagedLevel();
		}

		/// <summary>
		/// 破壊レベル
		/// </summary>
		public enum DamagedCondition {
			NORMAL,         // 異常無し
			SMALL_BROKEN,   // 小ダメージ
			MEDIUM_BROKEN,  // 中ダメージ
			LARGE_BROKEN,   // 大ダメージ
		};

		//======================================
		// 良い感じに部品を壊そうねアクション
		//======================================
		public static DamagedCondition GetDamagedCondition(IBrokenVhiclePart parts) {
			var damagedLevel = parts.GetDamagedLevel();
			DamagedCondition result;
			// Assumes the SMALL, MEDIUM and LARGE thresholds ascend; each check is strictly
			// lower-than, so a level equal to a threshold already falls in the next band.
			if (damagedLevel < Const.GetInt("BREAK_DAMAGED_SMALL")) {
				result = DamagedCondition.NORMAL;
			}
			else if (damagedLevel < Const.GetInt("BREAK_DAMAGED_MEDIUM")) {
				result = DamagedCondition.SMALL_BROKEN;
			}
			else if (damagedLevel < Const.GetInt("BREAK_DAMAGED_LARGE")) {
				result = DamagedCondition.MEDIUM_BROKEN;
			}
			else {
				result = DamagedCondition.LARGE_BROKEN;
			}
			return result;
		}

		/// <summary>
		/// Returns the lower bound of each band, so passing the result through GetDamagedCondition
		/// gives back the same condition; an undefined enum value yields 0.
		/// </summary>
		public static int DamagedConditionToDamagedLevel(DamagedCondition RepairCondition) {
			var result = 0;
			switch (RepairCondition) {
				case DamagedCondition.NORMAL:
					result = 0;
					break;
				case DamagedCondition.SMALL_BROKEN:
					result = Const.GetInt("BREAK_DAMAGED_SMALL");
					break;
				case DamagedCondition.MEDIUM_BROKEN:
					result = Const.GetInt("BREAK_DAMAGED_MEDIUM");
					break;
				case DamagedCondition.LARGE_BROKEN:
					result = Const.GetInt("BREAK_DAMAGED_LARGE");
					break;
			}
			return result;
		}

		/// <summary>
		/// 1部品の破壊判定
		/// </summary>
		/// <param name="part">部品</param>
		/// <param name="damage">ダメージ</param>
		/// <returns>破壊状態が変わったか</returns>
		public static bool BrokenDamaged(IBrokenVhiclePart part, int damage) {
			//壊れるかどうか
			var defense = part.GetDefense();                    //部品の防御力を持ってくる
			// A quarter of the damage, rounded up: 10 becomes 3, 1 becomes 1, 0 stays 0.
			var damagedLevel = Mathf.CeilToInt(damage / 4.0f);  //ダメージを持ってくる

			// Damage 10 against defense 20 gives 0.4. A chance above 1 always passes; defense 0
			// with positive damage gives infinity and passes, while 0 over 0 gives NaN and never
			// does.
			var probability = damage / (defense * 1.25f);
			var result = false;
			if (probability > Random.value) {
				// The result is true only when the added level crosses a band threshold.
				var orgLevel = GetDamagedCondition(part);
				part.AddDamageLevel(damagedLevel);  //毎回呼ばれるためまとめて加算させる
				var newLevel = GetDamagedCondition(part);
				result = orgLevel != newLevel;
			}
			return result;
		}

		public const int MAXIMUM_LOTTERY = 8;

		/// <summary>
		/// Parts are tried weakest first (OrderBy is stable, so ties keep list order). The first is
		/// hit with chance DAMAGE_PROBABILITY[0], and each miss multiplies in the next entry, e.g.
		/// 0.5 × 0.5 = 0.25 for the second part. From the eighth part on, the chance stops
		/// changing. Returns null for an empty list or when every roll misses.
		/// </summary>
		public static IBrokenVhiclePart BrokenLottery(List<IBrokenVhiclePart> parts) {
			IBrokenVhiclePart result = null;
			var lotteryParts = parts.OrderBy(def => def.GetDefense());
			float damageProb = DAMAGE_PROBABILITY[0];

			int num = 0;
			foreach (var def in lotteryParts) {
				++num;
				if (damageProb >= Random.value) {
					result = def;
					break;
				}
				else if (num < MAXIMUM_LOTTERY) {
					damageProb *= DAMAGE_PROBABILITY[num];
				}
			}
			return result;
		}
	}
}
