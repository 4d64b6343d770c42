/*
 * Turns a bullet source into per-shot damage copies and computes their damage. Fire picks a path
 * by FireType: the immediate types apply a hit at once, while the others emit bullet effects. Each
 * emitted bullet gets its own copy from Replicate, with the rush flag and percent set, and a
 * destination from MakeDest. GetRegularDamage later combines the rolled damage with that percent
 * and the buffs captured in the copy, and CollectFxId gathers the effect ids a source may need,
 * including those reached through AoE mods.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Garvaren.Core;

namespace Dogs.Character
{
	public class BulletSource : IBulletSource
	{
		/// <summary>
		/// Returns 100 unless this is a rush shot with a non-empty source id whose item is found,
		/// in which case the item's RushDamageCoef is the percent.
		/// </summary>
		public static float GetRushPercent(BulletSource ds) {
			float percent = 100f;
			if (ds.Rush == true && ds.SourceDefinishionId!= "") {
				Dogs.Master.MmItem.Param item =Core.MasterManager.Items.Find(ds.SourceDefinishionId);
				if (item != null) {
					percent= item.RushDamageCoef;
				}
			}
			return percent;
		}
		public static void Fire(IBulletSource bulletSource, CharacterEntity owner, Transform myself, Transform target, Transform weapon, int groupLocatorOrder, bool rush = false) {
			ReferenceHelper myselfRef = ReferenceHelper.Get(myself);
			ReferenceHelper targetRef = ReferenceHelper.Get(target);
			ReferenceHelper weaponRef = ReferenceHelper.Get(weapon);

			Master.MmFx.Param fxParam;
			switch (bulletSource.FireType) {
				// Immediate types create no bullet and need no FxId; the hit is applied at the
				// shooter's or the target's position right away.
				case Master.FireType.IMMEDIATE_SELF:
					Fx.Bullet.Hit(Replicate(bulletSource, owner, myselfRef), myselfRef.Position, myself.GetComponent<CharacterBrain>());
					return;
				case Master.FireType.IMMEDIATE_TARGET:
					Fx.Bullet.Hit(Replicate(bulletSource, owner, myselfRef), targetRef.Position, target.GetComponent<CharacterBrain>());
					return;
			}
			// Without an effect id no bullet can be emitted, so nothing happens.
			if (string.IsNullOrEmpty(bulletSource.FxId)) {
				return;
			}
			fxParam = Core.MasterManager.Fx.Find(bulletSource.FxId);
			switch (bulletSource.FireType) {
				case Master.FireType.RADIAL_SHOOTING: {
					// Shots are fanned evenly across FireAmplitude around the emitted direction:
					// amplitude 60 with 3 shots gives base -30 and step 30, so angles -30, 0 and
					// 30 degrees.
					float baseAngle = bulletSource.FireAmplitude / -2;
					float angleStep = bulletSource.FireAmplitude / (bulletSource.FireOnece - 1);
					for( int i = 0 ; i < bulletSource.FireOnece ; ++i ){
						// Declared inside the loop so each callback keeps this shot's angle while
						// baseAngle moves on.
						float angle = baseAngle;

						Dogs.Fx.Bullet bullet = Fx.FxEmitter.EmitBullet(fxParam, myself, target, weapon, 0, groupLocatorOrder,
							(fx)=>{ fx.transform.Rotate(0f, angle, 0f, Space.World); }
						);
						// A failed emit ends the whole volley, so later shots in the fan are not
						// emitted.
						if (bullet == null) return;
						BulletSource ds = Replicate(bulletSource, owner, myselfRef);
						ds.SourceDefinishionId = bulletSource.SourceDefinishionId;
						ds.Rush = rush;
						ds.RushPercent= BulletSource.GetRushPercent(ds);
						Vector3 dest = MakeDest(target, bullet, ds);
						bullet.Initialize(ds, dest);
						
						baseAngle += angleStep;
					}
					
					return;
				}
				case Master.FireType.RANDOM_SHOOTING:{
					var half = bulletSource.FireAmplitude / 2;
						Dogs.Fx.Bullet bullet = Fx.FxEmitter.EmitBullet(fxParam, myself, target, weapon, 0, groupLocatorOrder,
							(fx)=>{ fx.transform.Rotate(0f, UnityEngine.Random.Range(-half, half), 0f, Space.World); }
						);
						if (bullet == null) return;
						BulletSource ds = Replicate(bulletSource, owner, myselfRef);
						ds.SourceDefinishionId = bulletSource.SourceDefinishionId;
						ds.Rush = rush;
						ds.RushPercent= BulletSource.GetRushPercent(ds);
						Vector3 dest = MakeDest(target, bullet, ds);
						bullet.Initialize(ds, dest);
					return;
				}
			}
			{
				Dogs.Fx.Bullet bullet = Fx.FxEmitter.EmitBullet(fxParam, myself, target, weapon, 0, groupLocatorOrder,null);
				if (bullet == null) return;
				BulletSource ds = Replicate(bulletSource, owner, myselfRef);
				ds.SourceDefinishionId = bulletSource.SourceDefinishionId;
				ds.Rush = rush;
				ds.RushPercent= BulletSource.GetRushPercent(ds);
				Vector3 dest = MakeDest(target, bullet, ds);
				bullet.Initialize(ds, dest);
			}
		}
		/// <summary>
		/// With a target the bullet aims at its position; otherwise it goes RangeDistance along its
		/// horizontal facing at height 0, so a bullet at (0,1,0) facing +z with range 10 gets
		/// (0,0,10).
		/// </summary>
		private static Vector3 MakeDest(Transform target, Dogs.Fx.Bullet bullet, BulletSource ds) {
			if (target != null) {
				return target.position;
			}
			var dest = bullet.transform.position + Vector3.ProjectOnPlane(bullet.transform.forward, Vector3.up).normalized * ds.RangeDistance;
			dest.y = 0;
			return dest;
		}
		public static BulletSource Replicate(IBulletSource src, CharacterEntity owner, ReferenceHelper ownerObj) {
			BulletSource dst = new BulletSource();
			dst.Owner = owner;
			dst.OwnerObj = ownerObj;
			// Copies made from copies still point back to the first source that was not a
			// BulletSource.
			dst.ReferenceToOriginal = src is BulletSource ? ((BulletSource)src).ReferenceToOriginal : src;
			dst.Mods = new List<Item.ModEntity>(src.Mods);
			// The owner's buffs are captured into a new list at fire time, so buffs added to or
			// removed from the owner afterwards do not affect this copy.
			dst.Buffs = new List<BuffEntity>();
			if (owner != null) {
				dst.Buffs.AddRange(owner.Buffs);
			}

			// Each property declared on IBulletSource is copied by name onto the matching
			// BulletSource property.
			foreach (PropertyInfo prop in typeof(IBulletSource).GetProperties()) {
				dst.GetType().GetProperty(prop.Name).SetValue(dst, prop.GetValue(src));
			}

			return dst;
		}

		public CharacterEntity			Owner				{ get; private set; }
		public ReferenceHelper			OwnerObj			{ get; private set; }
		public IBulletSource			ReferenceToOriginal	{ get; private set; }
		public string					FxId				{ get; set; }
		public int						DamageMin			{ get; set; }
		public int						DamageMax			{ get; set; }
		public Master.FireType			FireType			{ get; set; }
		public float					FireAmplitude		{ get; set; }
		public int						FireOnece			{ get; set; }
		public float					RangeDistance		{ get; set; }
		public Master.RangeType			RangeType			{ get; set; }
		public float					RangeSize			{ get; set; }
		public string					BulletType			{ get; set; }
		public bool						Penetrate			{ get; set; }
		public float					CriticalRate		{ get; set; }
		public bool						HitOpponents		{ get; set; }
		public bool						HitFriends			{ get; set; }
		public List<Item.ModEntity>		Mods				{ get; set; }
		public List<BuffEntity>			Buffs				{ get; set; }
		public int						Power				{ get; set; }
		public bool						Rush				{ get; set; }
		public float					RushPercent			{ get; set; }
		public Vector3					HitCenterPoint		{ get; set; }
		public string					SourceDefinishionId	{ get; set; }

		public bool IsRequiredRegularDamage()
		{
			return (DamageMin != 0 || DamageMax != 0);
		}

		public int GetRegularDamage()
		{
			// Integer Random.Range excludes its maximum, hence the +1 so DamageMax can be rolled.
			var damage = UnityEngine.Random.Range(DamageMin, (DamageMax) + 1);
			if (Rush == true)
			{
				// RushPercent is a percentage: a roll of 15 at 150 gives floor(22.5) = 22.
				damage = Mathf.FloorToInt(damage * (this.RushPercent / 100));
			}
			float buff_coef = 0f;
			foreach (Dogs.Character.BuffEntity cur_buff in Buffs)
			{
				if (cur_buff.MmBuff.ProcessType == Master.MmBuff.ProcessType.INCREASE_DAMAGE)
				{
					buff_coef += cur_buff.MmBuff.GetParam(0);
				}
			}
			// INCREASE_DAMAGE buffs add their first parameter as percent points; buffs totalling
			// 20 on 22 damage add floor(4.4) = 4, for 26.
			int buff_addition = Mathf.FloorToInt(damage * buff_coef / 100);
			return damage + buff_addition;
		}


		/// <summary>
		/// The source's own FxId comes first, then ids found by recursing into the AoE named by
		/// each AoE mod, skipping empty ones and ones already listed.
		/// </summary>
		public static IReadOnlyList<string> CollectFxId(IBulletSource source, int loopPreventer = 0)
		{
			List<string> result = new List<string>();
			if (!string.IsNullOrEmpty(source.FxId)){
				result.Add(source.FxId);
			}
			foreach (Item.ModEntity mod in source.Mods)
			{
				if (mod.MmMod.ProcessType == Master.MmMod.ProcessType.AOE)
				{
					var aoe = Core.MasterManager.AoEs.Find(mod.MmMod.StrParam);
					var additionalFxId = CollectFxId(aoe, loopPreventer+1);
					if (additionalFxId != null){
						foreach (var fx_id in additionalFxId)
						{
							if (!string.IsNullOrEmpty(fx_id) && !result.Contains(fx_id)) {
								result.Add(fx_id);
							}
						}
					}
				}
			}
			return result;
		}
	}
}
