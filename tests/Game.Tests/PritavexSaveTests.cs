using System;
using System.IO;
using System.Reflection;
using Garvaren.Platform;
using Pritavex.Character;
using Pritavex.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The Pritavex save: what the system menu saves on the first map, a new start of the program
	// continues from the title or loads from its slot list, and the system menu loads in play; the
	// save files' rules: a damaged file is skipped, the system slot keeps the highest difficulty reached,
	// a save that needs an add-on not installed is refused.
	[Collection("EngineHost")]
	public class PritavexSaveTests : IDisposable
	{
		readonly string _folder = Path.Combine(Path.GetTempPath(), "pritavex-save-" + Guid.NewGuid().ToString("N"));

		/// <summary>The program started anew on the same save folder, then the given buttons.</summary>
		void StartAnew(params string[] buttons)
		{
			Start.Program.Launch("pritavex", World.Root, _folder);
			AsAFreshProcess();
			Start.Program.Play(buttons);
		}

		/// <summary>The tests share one process: the save code's statics are set as a new process has them.</summary>
		internal static void AsAFreshProcess()
		{
			foreach (var t in new[] { typeof(SaveManager), typeof(CommonSaveLoad) })
				foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			CommonSaveLoad.folderPath = Application.persistentDataPath + "/";
		}

		public void Dispose()
		{
			AsAFreshProcess();
			if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
		}

		/// <summary>The save of the menu's slot list: the map's public name as the place, then GameManager's manual save.</summary>
		static void SaveAsTheMenuDoes(int slot)
		{
			var gm = GameManager.Instance;
			string place = MasterManager.Instance.Map.Find(MapJumpManager.Instance.CurrentSceneName).PublicName;
			gm.StartCoroutine(gm.ManualSave(slot, place));
			Assert.True(EngineHost.RunUntil(() => !SaveManager.IsCurrentSaveLoad(), 600));
			Assert.True(SaveManager.IsSaveLoadSuccess());
		}

		static HumanBrain Player => UnityEngine.Object.FindObjectOfType<HumanBrain>();

		static void Press(params string[] buttons)
		{
			foreach (var b in buttons) { EngineHost.QueueButtons(new[] { b }); EngineHost.Run(30); }
		}

		[Fact]
		public void WhatIsSavedOnTheFirstMapContinuesInANewStart()
		{
			StartAnew("Decide", "Decide");
			var gm = GameManager.Instance;
			var taris = gm.GetPartyMenber(0);
			gm.AddGold(1500);
			gm.SetFlag("F_OP_TALKED", 2);
			taris.Hp = taris.HpMax - 25;
			Player.Movement.ResetTransform(new Vector3(4f, 0.5f, -2f), Quaternion.identity);
			EngineHost.Step();
			// the system menu: Save, its first row (a new save), yes, close the message, close the menu
			Press("OpenSystemMenu", "Decide", "Decide", "Decide");
			Assert.True(File.Exists(Path.Combine(_folder, "save_data4")));
			Press("Decide", "OpenSystemMenu");
			Assert.Null(UnityEngine.Object.FindObjectOfType<Pritavex.UI.SystemMenu.SystemMenu>());
			Assert.False(gm.IsUserControlLocked);

			StartAnew("Decide", "Decide");
			Assert.Equal("OP_map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal("OP", MapJumpManager.Instance.CurrentSceneName);
			gm = GameManager.Instance;
			Assert.True(GameManager.IsPlaying());
			taris = gm.GetPartyMenber(0);
			Assert.Equal("PC000", taris.PcId);
			Assert.Equal(taris.HpMax - 25, taris.Hp);
			Assert.Equal("HWID_HANDGUN_010", taris.GetWeapon(0).ItemId);
			Assert.Null(gm.GetPartyMenber(1));
			Assert.Equal(1500, gm.Gold);
			Assert.Equal(2, gm.GetIntegerFlag("F_OP_TALKED"));
			Assert.Equal(1500, gm.GetIntegerFlag("SF_ACHIEVEMENT_MAX_GOLD"));
			Assert.Equal(4f, Player.transform.position.x, 3);
			Assert.Equal(-2f, Player.transform.position.z, 3);
			Assert.False(gm.IsUserControlLocked);
		}

		[Fact]
		public void DamagedSaveFilesAreSkippedAndTheGameStartsAsWithoutThem()
		{
			Directory.CreateDirectory(_folder);
			// slot 4 cut short, slot 5 and the system slot not readable as a save
			File.WriteAllBytes(Path.Combine(_folder, "save_data4"), new byte[] { 0xFF, 0x01, 0x61 });
			foreach (var name in new[] { "save_data5", "save_data10" })
				using (var w = new BinaryWriter(File.Create(Path.Combine(_folder, name)))) w.Write("[ENCRYPTED]AAAA" + name);
			StartAnew("Decide", "Decide");
			// the cut-short slot is deleted when read. IsReady is not asserted: the company logo's animations end at once
			// here, so the title's Single load destroys the reader object (made in the launch scene) while slot 4's error
			// is pending and SaveManager waits on for good; in Unity the logo outlasts the reads by seconds.
			Assert.False(File.Exists(Path.Combine(_folder, "save_data4")));
			Assert.False(SaveManager.IsSaveDataPresence());
			Assert.Equal(GameManager.SaveData.Difficulty.NORMAL, GameManager.Instance.systemSaveData._selectMaxDifficulty);
			// the title's first choice is New Game: it reaches the first map with a new game's state
			Assert.Equal("OP", MapJumpManager.Instance.CurrentSceneName);
			Assert.Equal(0, GameManager.Instance.Gold);
			Assert.Equal(GameManager.Instance.GetPartyMenber(0).HpMax, GameManager.Instance.GetPartyMenber(0).Hp);
		}

		[Fact]
		public void TheSystemSlotCarriesTheHighestDifficultyReachedIntoANewStart()
		{
			StartAnew("Decide", "Decide");
			var gm = GameManager.Instance;
			// a clear on the highest difficulty so far unlocks the next; leaving a settings page of the
			// system menu saves changed settings to the system slot
			gm.systemSaveData.GameClearUpdate();
			Press("OpenSystemMenu");
			var menu = UnityEngine.Object.FindObjectOfType<Pritavex.UI.SystemMenu.SystemMenu>();
			menu.OnCancelWithSystemSave(menu.transform.Find("Main").gameObject);
			Assert.True(EngineHost.RunUntil(() => !SaveManager.IsCurrentSaveLoad(), 600));
			Assert.True(File.Exists(Path.Combine(_folder, "save_data10")));
			Press("OpenSystemMenu");
			Assert.False(TimeManager.SystemTime.IsStopped);

			StartAnew("Decide", "Decide");
			Assert.Equal(GameManager.SaveData.Difficulty.HARD, GameManager.Instance.systemSaveData._selectMaxDifficulty);
			Assert.False(GameManager.Instance.IsSystemSaveDataChange());
			// no game was saved: New Game is the first choice, and it now asks for the mode first
			Assert.False(SaveManager.IsSaveDataPresence());
			Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.True(GameObject.Find("TitleMain/ModeSelect").activeInHierarchy);
		}

		static string RowText(int row, string path) => GameObject.Find("TitleMain/Load/ListMask/List/Select_" + row).transform.Find(path).GetComponent<TMPro.TMP_Text>().text;

		[Fact]
		public void TheTitlesLoadListsTheSavedSlotsAndLoadsTheOneChosen()
		{
			StartAnew("Decide", "Decide");
			GameManager.Instance.AddGold(300);
			SaveAsTheMenuDoes(4);
			GameManager.Instance.AddGold(900);
			SaveAsTheMenuDoes(5);

			// title, down from Continue to Load, into the list
			StartAnew("Decide", "Cursor Down", "Decide");
			Assert.True(GameObject.Find("TitleMain/Load").activeInHierarchy);
			for (int row = 0; row < 2; row++)
			{
				Assert.Equal("Outpost", RowText(row, "BG/Text_MapName"));
				Assert.Equal("Save " + (row + 1), RowText(row, "BG/AutoSavePlate/Text_AutoSave"));
				Assert.Equal(SaveManager.GetSaveDataHeader(4 + row).m_time.ToString(), RowText(row, "BG/Text_Date"));
			}
			Assert.Null(GameObject.Find("TitleMain/Load/ListMask/List/Select_2"));
			// cancel leaves the list for the title's menu, on Load
			Press("Cancel");
			Assert.Null(GameObject.Find("TitleMain/Load"));
			Assert.Equal("Load", Pritavex.UI.MenuCursor.Instance.Current.name);
			// back in: the first row is slot 4, the older save; yes in the popup loads it
			Start.Program.Play(new[] { "Decide", "Decide", "Decide" });
			Assert.Equal("OP", MapJumpManager.Instance.CurrentSceneName);
			Assert.True(GameManager.IsPlaying());
			Assert.Equal(300, GameManager.Instance.Gold);
		}

		[Fact]
		public void LoadingFromTheSystemMenuPutsTheSavedGameBackInPlay()
		{
			StartAnew("Decide", "Decide");
			var gm = GameManager.Instance;
			gm.AddGold(300);
			SaveAsTheMenuDoes(4);
			gm.AddGold(5000);
			gm.SetFlag("F_OP_TALKED", 1);
			// the system menu: down to Load, its first row, yes
			Press("OpenSystemMenu", "Cursor Down", "Decide", "Decide", "Decide");
			EngineHost.Run(900);
			Assert.True(GameManager.IsPlaying());
			Assert.Equal("OP", MapJumpManager.Instance.CurrentSceneName);
			Assert.Equal(300, gm.Gold);
			Assert.Equal(0, gm.GetIntegerFlag("F_OP_TALKED"));
			// the menu is gone with the old map and hands control and time back
			Assert.Null(UnityEngine.Object.FindObjectOfType<Pritavex.UI.MenuRoot>());
			Assert.False(gm.IsUserControlLocked);
			Assert.False(TimeManager.SystemTime.IsStopped);
		}

		// Saved under Thai (its Buddhist calendar's year) and read after the locale became English: the slot keeps its time.
		[Fact]
		public void ASaveKeepsItsTimeWhenTheLocaleChangesBeforeTheNextStart()
		{
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			try
			{
				StartAnew("Decide", "Decide");
				System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("th-TH");
				SaveAsTheMenuDoes(4);
				var saved = SaveManager.GetSaveDataHeader(4).m_time;
				System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
				StartAnew("Decide");
				Assert.NotNull(SaveManager.GetSaveDataHeader(4));
				Assert.InRange(SaveManager.GetSaveDataHeader(4).m_time, saved.AddSeconds(-1), saved);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ContinueRefusesAGameSavedWithAnAddOnThatIsNotInstalled()
		{
			StartAnew("Decide", "Decide");
			GameManager.Instance.SetFlag("F_DLC_GET_010", 1);
			SaveAsTheMenuDoes(4);
			Assert.True(SaveManager.GetSaveDataHeader(4).m_dlc[0]);

			StartAnew("Decide", "Decide");
			Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.False(GameManager.IsPlaying());
			var dialog = UnityEngine.Object.FindObjectOfType<Pritavex.UI.PopupDialog>();
			Assert.Equal(MasterManager.Instance.MessageTexts.Find("MSGID_SAVEDATA_DISABLE_BY_DLC").TextSelectLanguage, dialog.transform.Find("Text").GetComponent<TMPro.TMP_Text>().text);
			// its OK closes it back to Continue
			Press("Decide");
			Assert.Null(UnityEngine.Object.FindObjectOfType<Pritavex.UI.PopupDialog>());
			Assert.Equal("Continue", Pritavex.UI.MenuCursor.Instance.Current.name);
		}
	}
}
