using System;
using System.IO;
using System.Linq;
using Pritavex.Core;
using Pritavex.ScriptEngine;
using Pritavex.UI;
using Pritavex.UI.MainMenu;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The Pritavex main menu on the first map: the field's button opens it, the status page shows the
	// party's first member from the master data, and closing hands control back to the field.
	[Collection("EngineHost")]
	public class PritavexFieldMenuTests : IDisposable
	{
		// An open menu pauses the process-wide system time; closing it (its OnDisable) resumes it for the next test.
		public void Dispose() => UnityEngine.Object.FindObjectOfType<MainMenuRoot>()?.gameObject.SetActive(false);

		/// <summary>New Game through the start, then (once the map has loaded) the given buttons on the field.</summary>
		static void OnTheField(params string[] buttons)
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-menu-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			Start.Program.Play(new[] { "Decide", "Decide" });
			foreach (var b in buttons) Press(b);
		}

		static void Press(string button)
		{
			EngineHost.QueueButtons(new[] { button });
			EngineHost.Run(30);
		}

		static string Text(Component panel, string field) => panel.transform.Find(field).GetComponent<TMP_Text>().text;
		static bool MenuOpen => UnityEngine.Object.FindObjectOfType<MainMenuRoot>() != null;
		static MenuCursorTarget Cursor => MenuCursor.Instance.Current;

		[Fact]
		public void TheMenuShowsTheFirstMembersStatusAndItsKeyClosesItBackToTheField()
		{
			OnTheField("OpenMainMenu", "Decide");
			var taris = GameManager.Instance.GetPartyMenber(0);
			var data = UnityEngine.Object.FindObjectOfType<StatusHumanData>();
			Assert.Equal(taris.PublicName, Text(data, "_textCaharaName"));
			Assert.Equal(taris.Hp.ToString(), Text(data, "_textCurrentHP"));
			Assert.Equal(taris.HpMax.ToString(), Text(data, "_textMaxHP"));
			// the equipped weapons' list: the main weapon's name from MmItemHumanWeapon, then the empty sub slot
			var rows = UnityEngine.Object.FindObjectOfType<StatusHumanMenu>().transform.Find("Weapon/L").Cast<Transform>().Where(t => t.name == "Row(Clone)").ToList();
			Assert.Equal(2, rows.Count);
			Assert.Equal("Handgun</color>", Text(rows[0], "_publicName_focus"));
			Assert.True(GameManager.Instance.IsUserControlLocked);
			Assert.True(TimeManager.SystemTime.IsStopped);

			Press("OpenMainMenu");
			Assert.False(MenuOpen);
			Assert.False(GameManager.Instance.IsUserControlLocked);
			Assert.False(TimeManager.SystemTime.IsStopped);
			// the field reads its buttons again: the same key opens the menu anew
			Press("OpenMainMenu");
			Assert.True(MenuOpen);
		}

		[Fact]
		public void EachTabOpensInTurnAndTheMenuStillCloses()
		{
			OnTheField("OpenMainMenu", "MainTab Next");
			Assert.Equal("TRAVEL", Text(Cursor, "TF"));
			Press("MainTab Next");
			Assert.Equal("Sub", Cursor.transform.parent.name);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<ItemMenu>());
			Press("MainTab Next");
			// the data tab opens on the records, and the wanted list holds MmWanted's rows
			Assert.Equal("Achieve", Cursor.name);
			Press("Cursor Down");
			Press("Decide");
			Assert.Equal(2, Cursor.transform.parent.Cast<Transform>().Count(t => t.name == "Row(Clone)"));
			Press("MainTab Next");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<StatusMenu>());
			Press("OpenMainMenu");
			Assert.False(MenuOpen);
			Assert.False(MenuCursor.Instance.IsUserInputLocked);
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void TheMapListsTheQuestsThatTheOutpostsMapInReleases()
		{
			// the map's quest category, its main quest, then the side quests' tab and its checkpoint
			OnTheField("OpenMainMenu", "MainTab Next", "Cursor Down", "Decide");
			Assert.Equal("Wheels</color>", Text(Cursor, "_publicName_focus"));
			Press("Cursor Right");
			Assert.Equal("The Barricade</color>", Text(Cursor, "_publicName_focus"));
			Press("Decide");
			Assert.Contains("S: Break it / D: Break the barricade with a weapon.", string.Join(" / ", EngineHost.ScreenText()));
		}

		[Fact]
		public void TheLibrarysMonsterPageGoesRoundItsTabsToTheWanted()
		{
			// the data tab, its library, the monster category, then round its tabs to the wanted
			OnTheField("OpenMainMenu", "MainTab Prev", "Cursor Down", "Cursor Down", "Decide", "Decide", "Cursor Left");
			Assert.Equal(2, Cursor.transform.parent.Cast<Transform>().Count(t => t.name == "Row(Clone)"));
			Assert.Contains("T: Library - Monsters - Wanted", string.Join(" / ", EngineHost.ScreenText()));
		}

		[Fact]
		public void AWeaponFromTheInventoryIsEquippedAndRemoved()
		{
			OnTheField();
			var taris = GameManager.Instance.GetPartyMenber(0);
			GameManager.Instance.AddItemIntoInventory(Pritavex.Item.ItemHumanWeaponEntity.Create("HWID_RIFLE_010"));
			// the status, the weapons, the main slot, then the inventory's first row
			foreach (var b in new[] { "OpenMainMenu", "Decide", "Decide", "Decide", "Decide" }) Press(b);
			Assert.Equal("HWID_RIFLE_010", taris.GetWeapon(0).ItemId);
			Assert.Equal("Rifle</color>", Text(Cursor, "_publicName_focus"));
			Press("Function1");
			Assert.Null(taris.GetWeapon(0));
			// the emptied slot shows bare hands
			Assert.Equal("Bare hands</color>", Text(Cursor, "_publicName_focus"));
		}

		[Fact]
		public void ASkillIsLearnedOnTheTreeForItsPoints()
		{
			OnTheField();
			var taris = GameManager.Instance.GetPartyMenber(0);
			taris.AddSkillPoint(2);
			Assert.DoesNotContain(taris.GetAllLearnedSkills(), s => s.SkillId == "DRIVE_HANDLING");
			// the status's skill entry, the first tree, its first skill, then Yes on the dialog
			foreach (var b in new[] { "OpenMainMenu", "Decide", "Cursor Down", "Cursor Down", "Cursor Down", "Decide", "Decide", "Decide" }) Press(b);
			Assert.Equal("No", Cursor.name);
			Press("Cursor Left");
			Press("Decide");
			Assert.Contains(taris.GetAllLearnedSkills(), s => s.SkillId == "DRIVE_HANDLING");
			Assert.Equal(1, taris.SkillPoint);
			Assert.Equal("F0", Cursor.name);
		}

		[Fact]
		public void ASkillAboveTheMembersLevelIsRefusedAndCostsNoPoints()
		{
			OnTheField();
			var taris = GameManager.Instance.GetPartyMenber(0);
			taris.AddSkillPoint(4);
			// Handling learned as above, then Ram (its second skill: level 2 asked, Taris is 1), Yes if a dialog asks
			foreach (var b in new[] { "OpenMainMenu", "Decide", "Cursor Down", "Cursor Down", "Cursor Down", "Decide", "Decide", "Decide", "Cursor Left", "Decide", "Cursor Right", "Decide", "Cursor Left", "Decide" }) Press(b);
			Assert.DoesNotContain(taris.GetAllLearnedSkills(), s => s.SkillId == "DRIVE_RAM");
			Assert.Equal(3, taris.SkillPoint);
			Assert.Equal("F1", Cursor.name);
		}

		[Fact]
		public void TheDebugMenusItemPageGivesEveryProtector()
		{
			OnTheField();
			var jackets = GameManager.Instance.HasItem("HPID_JACKET_010") ? GameManager.Instance.GetItemCount("HPID_JACKET_010") : 0;
			Press("OnDebug&DebugMenu");
			Assert.Equal("Time", Cursor.name);
			// the Item tab, its protectors, then the list's first row: every protector
			foreach (var b in new[] { "Cursor Down", "Decide", "Cursor Down", "Decide", "Decide" }) Press(b);
			Assert.Equal(jackets + 1, GameManager.Instance.GetItemCount("HPID_JACKET_010"));
			Assert.True(TimeManager.SystemTime.IsStopped);
			Press("OnDebug&DebugMenu");
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void TheDebugMenusFlagPageSetsAFlagAndItsSystemPageTheLanguage()
		{
			OnTheField();
			Press("OnDebug&DebugMenu");
			// the Flag tab, its FlagCount page: MmFlag's rows with the values the game holds
			foreach (var b in new[] { "Cursor Down", "Cursor Down", "Cursor Down", "Decide", "Decide" }) Press(b);
			string Row(int i) => Cursor.transform.parent.GetChild(i).Find("Text").GetComponent<UnityEngine.UI.Text>().text;
			Assert.Equal("F_OP_VISITED(1)", Row(0));
			Assert.Equal("F_IB_T010(0)", Row(5));
			// the travel point's flag one up: the map's travel list reads it
			foreach (var b in new[] { "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Right" }) Press(b);
			Assert.Equal("F_IB_T010(1)", Row(5));
			Assert.Equal(1, GameManager.Instance.GetIntegerFlag("F_IB_T010"));
			Press("OnDebug&DebugMenu");
			Assert.False(GameManager.Instance.IsUserControlLocked);
			// the System tab's Language row (the sixth), then English
			Press("OnDebug&DebugMenu");
			for (int i = 0; i < 15; i++) Press("Cursor Down");
			Press("Decide");
			for (int i = 0; i < 5; i++) Press("Cursor Down");
			foreach (var b in new[] { "Decide", "Cursor Down", "Decide" }) Press(b);
			Assert.Equal(Pritavex.Master.Language.ENG, GameManager.Instance.Language);
			foreach (var b in new[] { "Cursor Up", "Decide" }) Press(b);
			Assert.Equal(Pritavex.Master.Language.JPN, GameManager.Instance.Language);
			Press("OnDebug&DebugMenu");
		}

		[Fact]
		public void CancelClosesOneLevelAtATime()
		{
			OnTheField("OpenMainMenu", "Decide");
			Assert.Equal("Weapon", Cursor.name);
			Press("Cancel");
			Assert.True(MenuOpen);
			Assert.Equal("C0", Cursor.transform.parent.name);
			Press("Cancel");
			Assert.False(MenuOpen);
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void AnEmptyPartySlotOpensNoStatus()
		{
			OnTheField("OpenMainMenu", "Cursor Down", "Decide");
			Assert.Equal("C1", Cursor.transform.parent.name);
			Assert.Null(UnityEngine.Object.FindObjectOfType<StatusHumanMenu>());
		}

		[Fact]
		public void TheMenuDoesNotOpenWhileAnEventRuns()
		{
			OnTheField();
			var owner = new GameObject("Event");
			EventScriptEngine.Instance.EnterExclusive(owner, () => { });
			Press("OpenMainMenu");
			Assert.False(MenuOpen);
			EventScriptEngine.Instance.ExitExclusive(owner);
			Press("OpenMainMenu");
			Assert.True(MenuOpen);
		}

		[Fact]
		public void TheNameEntryPopUpConfirmsItsNameWithTheRenameDialog()
		{
			// nothing in the code opens InputName; the test opens it on the field as a caller would
			OnTheField("-");
			InputName.Open("ui_N00_00_0010", "MSG_CHOICE_YES", 8);
			Press("-");
			Assert.False(InputName.IsEnd());
			Press("Decide");
			Assert.Contains("Msg: Rename it to this? / Sub: Yes", string.Join(" / ", EngineHost.ScreenText()));
			Press("Cursor Left");
			Press("Decide");
			Assert.True(InputName.IsEnd());
			Assert.Equal("Yes", InputName.GetInputName());
		}
	}
}
