/*
 * Holds a bullet's damage range, area, target flags and effect id as plain public fields, built
 * from an IBulletSource by Replicate.
 */
using Dogs.Master;

namespace Dogs.Core
{
	/// <summary>
	/// ブレットスペック
	/// </summary>
	public class BulletSpecification
	{
		/// <summary>
		/// Damage bounds; how a value between them is picked is up to the code that reads this
		/// object.
		/// </summary>
		public int m_damageMin;            //!< ダメージ最小
		public int m_damageMax;            //!< ダメージ最大
		public float m_rangeDistance;      //!< 射撃範囲(ターゲットまでの距離)
		public RangeType m_rangeType;      //!< 範囲タイプ
		public float m_rangeSize;          //!< 範囲サイズ
		public string m_bulletType;        //!< 弾の種類IDのようなもの
		public bool m_penetrate;           //!< 貫通フラグ
		public float m_criticalRate;       //!< クリティカル発生率
		public bool m_hitOpponents;        //!< 敵へのダメージ
		public bool m_hitFriends;          //!< 味方へのダメージ
		public string m_fxId;              //!< FX ID

		/// <summary>
		/// 再生成
		/// </summary>
		/// <param name="src"></param>
		/// <returns>オブジェクト</returns>
		public static BulletSpecification Replicate(IBulletSource src)
		{
			// Copies each source value at call time, so later changes to the source's properties
			// do not show up in the returned object.
			return new BulletSpecification()
			{
				m_fxId = src.FxId,
				m_damageMin = src.DamageMin,
				m_damageMax = src.DamageMax,
				m_rangeDistance = src.RangeDistance,
				m_rangeType = src.RangeType,
				m_rangeSize = src.RangeSize,
				m_bulletType = src.BulletType,
				m_penetrate = src.Penetrate,
				m_criticalRate = src.CriticalRate,
				m_hitOpponents = src.HitOpponents,
				m_hitFriends = src.HitFriends,
			};
		}
	}
}
