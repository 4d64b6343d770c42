/*
 * Defines the master-data row for an area-of-effect attack, held as a serializable Param inside a
 * MasterData<MmAoe.Param> table. The constructor fills every serialized field once, and the
 * properties expose them read-only. The same Param acts as a master-data row through Id and as a
 * bullet source through SourceDefinishionId, and both return the AoE id. The Mods list is not
 * stored: it is built on first read from m_modId and then cached for that instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Garvaren.Master;
using Dogs.Item;

namespace Dogs.Master {
	/// <summary>
	/// A table whose rows are MmAoe.Param. Beyond that it declares only an empty parameterless
	/// constructor.
	/// </summary>
	public class MmAoe : MasterData<MmAoe.Param> {

		#region サブクラス

		/// <summary>
		/// Unity serializes the protected [SerializeField] fields because the class is marked
		/// [Serializable]. That is how these values survive without public setters.
		/// </summary>
		[Serializable]
		public class Param : IMasterDataParam, IBulletSource {

			[SerializeField] protected string m_aoeId;
			[SerializeField] protected string m_assetName;
			[SerializeField] protected string m_fxId;

			/// <summary>
			/// Lifetime value as supplied by the constructor. Nothing here checks its range.
			/// </summary>
			[SerializeField] protected float m_lifetime;
			[SerializeField] protected bool m_separatelyDetect;

			/// <summary>
			/// Damage bounds are stored as given. The constructor does not check that min is at
			/// most max.
			/// </summary>
			[SerializeField] protected int m_damageMin;
			[SerializeField] protected int m_damageMax;

			[SerializeField] protected int m_bulletCapacity;

			[SerializeField] protected float m_reloadingTime;
			[SerializeField] protected float m_fireInterval;
			[SerializeField] protected FireType m_fireType;
			[SerializeField] protected float m_rangeDistance;
			[SerializeField] protected float m_fireAmplitude;

			[SerializeField] protected int m_fireOnece;

			[SerializeField] protected RangeType m_rangeType;
			[SerializeField] protected float m_rangeSize;
			[SerializeField] protected string m_bulletType;

			[SerializeField] protected bool m_penetrate;

			[SerializeField] protected float m_criticalRate;

			[SerializeField] protected bool m_hitOpponents;
			[SerializeField] protected bool m_hitFriends;

			[SerializeField] protected string m_modId;

			[SerializeField] protected string m_itemId;

			/// <summary>
			/// Marked NonSerialized, so after a Unity deserialization it is null. That null is what
			/// makes Mods build the list on its first read.
			/// </summary>
			[NonSerialized] private List<ModEntity> m_mods;

			// IMasterDataParam.
			public string Id {
				get { return this.m_aoeId; }
			}
			public string FxId {
				get { return this.m_fxId; }
			}
			/// <summary>
			/// Returns the same List instance on every read, so entries a caller adds or removes
			/// stay in the cache for this Param.
			/// </summary>
			public List<ModEntity> Mods {
				get {
					// The list is built only once per instance. Later reads never look at m_modId
					// again.
					if( null == m_mods ) {
						m_mods = new List<ModEntity>();

						// A null or empty m_modId yields an empty list (Count 0); any other value
						// yields exactly one ModEntity.
						if( !string.IsNullOrEmpty( m_modId ) ) {
							m_mods.Add( new ModEntity( m_modId ) );
						}
					}

					return m_mods;
				}
			}
			// IBulletSource
			public string SourceDefinishionId {
				get { return m_aoeId; }
			}
			public string AoeId {
				get { return m_aoeId; }
			}
			public string AssetName {
				get { return m_assetName; }
			}
			public float Lifetime {
				get { return m_lifetime; }
			}
			public bool SeparatelyDetect {
				get { return m_separatelyDetect; }
			}
			public int DamageMin {
				get { return m_damageMin; }
			}
			public int DamageMax {
				get { return m_damageMax; }
			}
			public int BulletCapacity {
				get { return m_bulletCapacity; }
			}
			public float ReloadingTime {
				get { return m_reloadingTime; }
			}
			public float FireInterval {
				get { return m_fireInterval; }
			}
			public FireType FireType {
				get { return m_fireType; }
			}
			public float RangeDistance {
				get { return m_rangeDistance; }
			}
			public float FireAmplitude {
				get { return m_fireAmplitude; }
			}
			public int FireOnece {
				get { return m_fireOnece; }
			}
			public RangeType RangeType {
				get { return m_rangeType; }
			}
			public float RangeSize {
				get { return m_rangeSize; }
			}
			public string BulletType {
				get { return m_bulletType; }
			}
			public bool Penetrate {
				get { return m_penetrate; }
			}
			public float CriticalRate {
				get { return m_criticalRate; }
			}
			public bool HitOpponents {
				get { return m_hitOpponents; }
			}
			public bool HitFriends {
				get { return m_hitFriends; }
			}
			public string ModId {
				get { return m_modId; }
			}
			
			/// <summary>
			/// The parameters follow the field order, and fireType and rangeType arrive as ints.
			/// Because the arguments are positional, inserting a new argument means updating every
			/// caller in the same order.
			/// </summary>
			public Param( string aoeId, string assetName, string fxId, float lifetime, bool separatelyDetect, int damageMin, int damageMax, int bulletCapacity, float reloadingTime, float fireInterval, int fireType, float rangeDistance, float fireAmplitude, int fireOnece, int rangeType, float rangeSize, string bulletType, bool penetrate, float criticalRate, bool hitOpponents, bool hitFriends, string modId ) {
				m_aoeId				= aoeId;
				m_assetName			= assetName;
				m_fxId				= fxId;

				m_lifetime			= lifetime;
				m_separatelyDetect	= separatelyDetect;

				m_damageMin			= damageMin;
				m_damageMax			= damageMax;

				m_bulletCapacity	= bulletCapacity;
				
				m_reloadingTime		= reloadingTime;
				m_fireInterval		= fireInterval;
				// A C# enum cast does not validate, so an int with no matching FireType member is
				// stored unchanged. For example, 1 becomes whichever FireType member has value 1.
				m_fireType			= (FireType)fireType;
				m_rangeDistance		= rangeDistance;
				m_fireAmplitude		= fireAmplitude;

				m_fireOnece			= fireOnece;

				// Same unchecked int-to-enum cast as fireType, applied to RangeType.
				m_rangeType			= (RangeType)rangeType;
				m_rangeSize			= rangeSize;
				m_bulletType		= bulletType;

				m_penetrate			= penetrate;

				m_criticalRate		= criticalRate;

				m_hitOpponents		= hitOpponents;
				m_hitFriends		= hitFriends;

				// Mods reads this id only on first access, so it must be set here before any read
				// of Mods.
				m_modId				= modId;
			}
		}
		#endregion // サブクラス


		/// <summary>
		/// Parameterless constructor for the table; it initializes nothing itself.
		/// </summary>
		public MmAoe() {
		}

    }
}
