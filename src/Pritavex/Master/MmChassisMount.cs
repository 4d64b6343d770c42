/*
 * Describes per-chassis weapon mounts. Each Param holds a list of MountRecords, each record holds
 * five holes plus a trait chip count, and each hole holds a HallType per weapon kind (cannon,
 * machine gun, Se). Building a hole rejects more than one DEFAULT, so GetMountDefault can report a
 * hole's single default kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{ 
public class MmChassisMount : MasterData<MmChassisMount.Param>
{
	/// <summary>
	/// Set per weapon kind on each hole; DEFAULT is the only value this file checks.
	/// </summary>
	[System.Serializable]
	public enum HallType
	{
		/// <summary>シャッター</summary>
		DISABLE = 0,
		/// <summary>可動</summary>
		ENABLE = 1,
		/// <summary>デフォルトの武器</summary>
		DEFAULT = 2,
	}

	[System.Serializable]
	public class VehicleWeaponAble
	{
		[SerializeField]
		private HallType _cannon;

		[SerializeField]
		private HallType _machineGun;

		[SerializeField]
		private HallType _se;

		/// <summary>大砲</summary>
		public HallType Cannon => _cannon;
		/// <summary>機銃</summary>
		public HallType MachineGun => _machineGun;
		/// <summary>SE</summary>
		public HallType Se => _se;

		public VehicleWeaponAble(
			HallType cannon,
			HallType machineGun,
			HallType se
		)
		{
			_cannon = cannon;
			_machineGun = machineGun;
			_se = se;
		}
	}

	[System.Serializable]
	public class MountRecord
	{
		[SerializeField]
		private List<VehicleWeaponAble> _hallTypes;

		[SerializeField]
		private int _traitChips;

		/// <summary>取り付け位置</summary>
		public IReadOnlyList<VehicleWeaponAble> HallTypes => _hallTypes;
		/// <summary>取り付けチップ数</summary>
		public int TraitChips => _traitChips;

		public MountRecord(
			HallType cannon1,
			HallType machineGun1,
			HallType se1,
			HallType cannon2,
			HallType machineGun2,
			HallType se2,
			HallType cannon3,
			HallType machineGun3,
			HallType se3,
			HallType cannon4,
			HallType machineGun4,
			HallType se4,
			HallType cannon5,
			HallType machineGun5,
			HallType se5,
			int traitChips
		)
		{
			// Holes are added in argument order, so hole n comes from the n-th trio and HallTypes
			// always has five entries.
			_hallTypes = new List<VehicleWeaponAble>();
			AddHallType(cannon1, machineGun1, se1);
			AddHallType(cannon2, machineGun2, se2);
			AddHallType(cannon3, machineGun3, se3);
			AddHallType(cannon4, machineGun4, se4);
			AddHallType(cannon5, machineGun5, se5);
			_traitChips = traitChips;
		}

		private void AddHallType(HallType c, HallType m, HallType s)
		{
			_hallTypes.Add(new VehicleWeaponAble(c, m, s));
			// Counts DEFAULT across the three kinds; (DEFAULT, ENABLE, DEFAULT) counts 2 and
			// throws, which ends the constructor.
			if ((c == HallType.DEFAULT ? 1 : 0) + (m == HallType.DEFAULT ? 1 : 0) + (s == HallType.DEFAULT ? 1 : 0) > 1)
				throw new Exception("HallType.DEFAULT duplicated.");
		}
	}

	[System.Serializable]
	public class Param : IMasterDataParam
	{
		[SerializeField]
		private string _chassisId;

		[SerializeField]
		private List<MountRecord> _mountRecords;

		/// <summary>
		/// Id and WeaponId both return the chassis id.
		/// </summary>
		public string Id => _chassisId;
		public string WeaponId => _chassisId;
		public IReadOnlyList<MountRecord> MountRecords => _mountRecords;

		public Param(
			string chassisId,
			List<MountRecord> mountRecords
		)
		{
			_chassisId = chassisId;
			_mountRecords = mountRecords;
		}

		/// <summary>
		/// level indexes the record list and index picks the hole; either out of range throws
		/// ArgumentOutOfRangeException. Checks cannon, then machine gun, then Se, and returns the
		/// first DEFAULT kind, or NONE when the hole has none.
		/// </summary>
		public MmItemVehicleWeapon.VehicleWeaponType GetMountDefault(int level, int index)
		{
			if (_mountRecords[level].HallTypes[index].Cannon == HallType.DEFAULT)
				return MmItemVehicleWeapon.VehicleWeaponType.CANNON;
			if (_mountRecords[level].HallTypes[index].MachineGun == HallType.DEFAULT)
				return MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN;
			if (_mountRecords[level].HallTypes[index].Se == HallType.DEFAULT)
				return MmItemVehicleWeapon.VehicleWeaponType.SE;

			return MmItemVehicleWeapon.VehicleWeaponType.NONE;
		}
	};
}
}
