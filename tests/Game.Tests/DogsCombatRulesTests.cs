using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// The rules under combat's damage and experience, each in a load of its own (so no quest that
	// another test left steers them): on the master tables alone, or at the title of a launched game.
	[Collection("EngineHost")]
	public class DogsCombatRulesTests
	{
		static ProgramRun Masters()
		{
			var run = new ProgramRun();
			run.Call("UnityEngine.EngineHost", "Reset");
			var folders = (List<string>)run.T("UnityEngine.EngineHost").GetProperty("DataFolders").GetValue(null);
			folders.Clear();
			folders.Add(Path.Combine(World.Root, "src", "Dogs", "Resources"));
			Activator.CreateInstance(run.T("Dogs.Core.MasterManager"));
			return run;
		}

		static ProgramRun AtTheTitle()
		{
			var run = new ProgramRun(Path.Combine(Path.GetTempPath(), "dogs-rules-" + Guid.NewGuid().ToString("N")));
			run.Play();
			Assert.Equal("Title", run.Scene);
			return run;
		}

		[Fact]
		public void ExperienceLevelsTheDogByTheLevelTableAndStopsAtItsCap()
		{
			var run = AtTheTitle();
			dynamic dog = run.Call("Dogs.Character.CharacterEntity", "CreateAsDog", "DC001", false);
			dog.AddExp(99);
			Assert.Equal((99, 1), ((int)dog.Exp, (int)dog.Level));
			dog.AddExp(1);	// MmLevel: level 2 at 100
			Assert.Equal((100, 2), ((int)dog.Exp, (int)dog.Level));
			dog.AddExp(1000000);	// DOGS_EXP_MAX; past the table's last row, its last level
			Assert.Equal((99999, 10), ((int)dog.Exp, (int)dog.Level));
			dog.AddExp(-200000);	// never below 0
			Assert.Equal((0, 1), ((int)dog.Exp, (int)dog.Level));
		}

		[Fact]
		public void AHitsRollRisesByTheRushPercentAndThenByTheDamageBuffs()
		{
			var run = Masters();
			dynamic source = Activator.CreateInstance(run.T("Dogs.Character.BulletSource"));
			source.DamageMin = 10;
			source.DamageMax = 10;
			run.T("Dogs.Character.BulletSource").GetProperty("Buffs").SetValue((object)source, Activator.CreateInstance(typeof(List<>).MakeGenericType(run.T("Dogs.Character.BuffEntity"))));
			Assert.Equal(10, (int)source.GetRegularDamage());

			// the boss's roar: BF_INCREASE_DAMAGE_EC, +50%
			source.Buffs.Add((dynamic)Activator.CreateInstance(run.T("Dogs.Character.BuffEntity"), "BF_INCREASE_DAMAGE_EC"));
			Assert.Equal(15, (int)source.GetRegularDamage());

			// a rush at 150% first: 15, then the buff's 50% of that, floored: 22
			source.Rush = true;
			source.RushPercent = 150f;
			Assert.Equal(22, (int)source.GetRegularDamage());
		}

		[Fact]
		public void ClearingTheBuffsDropsTheirBadConditions()
		{
			var run = AtTheTitle();
			dynamic spitter = run.Call("Dogs.Character.CharacterEntity", "CreateAsEnemy", "EC00002");
			spitter.AddBuff("BF_DOT_POISON_EC", false);
			Assert.Equal("POISON", string.Join(",", ((System.Collections.IEnumerable)spitter.GetBadCondition()).Cast<object>()));
			spitter.ClearBuffs();
			Assert.Empty((System.Collections.IEnumerable)spitter.Buffs);
			Assert.Empty((System.Collections.IEnumerable)spitter.GetBadCondition());
		}
	}
}
