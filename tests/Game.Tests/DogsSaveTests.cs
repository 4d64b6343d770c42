using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	// The Dogs game's saving and loading (Garvaren.Core.SaveManager through CommonSaveLoad and Crypt):
	// a game saved in the camp as the save menu does comes back from the title's Load menu in a program
	// started anew, whose camp menu saves again by its buttons; Continue takes the newest save; damaged
	// files leave no Continue; the settings slot keeps language and volumes.
	[Collection("EngineHost")]
	public class DogsSaveTests : IDisposable
	{
		const string Enter = "Decide KeyBoard", Down = "-Move Vertical", Left = "-Move Horizontal";

		// The save folder of a test's runs, gone after it.
		readonly string folder = Path.Combine(Path.GetTempPath(), "dogs-save-" + Guid.NewGuid().ToString("N"));
		public void Dispose() { if (Directory.Exists(folder)) Directory.Delete(folder, true); }

		// The state a save carries: gold, the dogs, a flag and the bag.
		static (int gold, string dogs, int flag, string items) State(ProgramRun run)
		{
			var dogs = string.Join(",", ((System.Collections.IEnumerable)run.Call("Dogs.Core.GameManager", "GetAllCharacterEntities")).Cast<dynamic>().Select(d => (string)d.CharacterId));
			dynamic bag = run.Get("Garvaren.Core.Singleton`1", "Instance", run.T("Garvaren.UI.InventoryManager"));
			var items = string.Join(",", ((System.Collections.IEnumerable)bag.GetInventoryItems()).Cast<dynamic>().Select(i => (string)i.ItemId).OrderBy(i => i));
			return ((int)run.Get("Dogs.Core.GameManager", "Gold"), dogs, (int)run.Call("Garvaren.Core.FlagManager", "GetIntegerFlag", "SF_OPENING_000"), items);
		}

		// A new game up to the camp, where it is changed (so that a fresh game cannot pass for the loaded
		// one) and saved to slot 1 as the camp's save menu does: GameManager.ManualSave(1). (The game goes
		// on to the dungeon and autosaves to slot 0 after it.) Returns the saved state.
		static (int gold, string dogs, int flag, string items) SaveInTheCamp(string folder) => SaveInTheCamp(folder, out _);
		static (int gold, string dogs, int flag, string items) SaveInTheCamp(string folder, out ProgramRun run)
		{
			var r = run = new ProgramRun(folder);
			run.Run(60 * 20);
			foreach (var b in new[] { Enter, Enter, Enter }) { run.Call("UnityEngine.EngineHost", "QueueButtons", (IEnumerable<string>)new[] { b }); run.Run(30); }
			Assert.True((bool)run.Call("UnityEngine.EngineHost", "RunUntil", () => r.Scene == "Camp", 60 * 10));
			// the camp sends a new game on to its first quest at once; the save starts on this frame, in the camp
			var start = State(run);
			run.Call("Dogs.Core.GameManager", "AddGold", 1234);
			run.Call("Garvaren.Core.FlagManager", "SetFlag", "SF_OPENING_000", 1); // the opening seen: the camp keeps the bag as it is
			dynamic bag = run.Get("Garvaren.Core.Singleton`1", "Instance", run.T("Garvaren.UI.InventoryManager"));
			bag.SendToInventoryAutoDivide((dynamic)Activator.CreateInstance(run.T("Dogs.Item.ItemEntity"), "WP_MG_01", null));
			var saved = State(run);
			Assert.Equal((start.gold + 1234, "DC001", 1, string.Join(",", start.items.Split(',', StringSplitOptions.RemoveEmptyEntries).Append("WP_MG_01").OrderBy(i => i))), saved);
			// ManualSave's steps run here at once (its first wait, for no save under way, passes): the new game
			// leaves the camp two frames on, and its scene load would take the unfinished write with it
			var save = (System.Collections.IEnumerator)run.Call("Dogs.Core.GameManager", "ManualSave", 1);
			save.MoveNext();
			var exec = (System.Collections.IEnumerator)save.Current;
			exec.MoveNext(); exec.MoveNext();
			Assert.True(run.RunUntil(() => !(bool)r.Call("Garvaren.Core.SaveManager", "IsCurrentSaveLoad"), 10));
			Assert.True(File.Exists(Path.Combine(folder, "save_data1")));
			Assert.False((bool)run.Call("Dogs.Core.GameManager", "IsManualSaveError"));
			return saved;
		}

		[Fact]
		public void AGameSavedInTheCampComesBackFromTheTitlesLoadMenuInTheNextRun()
		{
			var before = DateTime.Now.AddSeconds(-1);
			var saved = SaveInTheCamp(folder);
			var after = DateTime.Now.AddSeconds(1);

			var second = new ProgramRun(folder);
			// any key; Load (under Continue); in its list the row under the autosave, "manual 1"
			second.Play(Enter, Down, Enter, Down, Enter);
			Assert.DoesNotContain(second.Screen, l => l.EndsWith("textMasterID is Empty"));	// the load menu's title, subtitle and page count
			// its header tells who saved where and when: the confirmation shows it
			dynamic header = second.Call("Garvaren.Core.SaveManager", "GetSaveDataHeader", 1);
			Assert.Equal("DC001:CAMP::CASUAL:ACTOR_A", (string)header.m_place);
			Assert.InRange(DateTime.Parse((string)header.m_strtime), before, after);
			dynamic menus = second.Get("Garvaren.Core.Singleton`1", "Instance", second.T("Garvaren.UI.MenuManager"));
			dynamic dialog = menus.GetType().GetField("_activeDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menus);
			dynamic text = ((object)dialog).GetType().GetField("_textMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
			string dog = ((dynamic)second.Get("Dogs.Core.MasterManager", "Characters")).Find("DC001").PublicName;
			Func<string, string> message = id => (string)second.Call("Garvaren.UI.UiUtils", "GetTextMessageMaster", id);
			Assert.Equal((string)header.m_strtime + "\n" + dog + "/" + message("SAVE_MENU_LIST_PLACE_CAMP") + "\n\n" + message("SAVE_MENU_LOAD_DIALOG"), (string)text.text);
			second.Play(Left, Enter); // yes
			Assert.Equal("Camp", second.Scene);
			Assert.Equal(saved, State(second));

			// the loaded game's camp menu (Dungeon, Save, Option) saves by its own buttons: Save, "manual 2", yes
			Assert.False(File.Exists(Path.Combine(folder, "save_data2")));
			second.Play(Down, Enter, Down, Enter, Left, Enter);
			Assert.True(File.Exists(Path.Combine(folder, "save_data2")));
			Assert.Equal("DC001:CAMP::CASUAL:ACTOR_A", (string)((dynamic)second.Call("Garvaren.Core.SaveManager", "GetSaveDataHeader", 2)).m_place);
		}

		[Fact]
		public void ContinueTakesTheNewestSaveTheAutosaveOnTheWayIntoTheDungeon()
		{
			var saved = SaveInTheCamp(folder, out var first);
			var auto = Path.Combine(folder, "save_data0");
			Assert.True((bool)first.Call("UnityEngine.EngineHost", "RunUntil", () => File.Exists(auto), 60 * 10));
			first.Run(10);

			var second = new ProgramRun(folder);
			second.Play(Enter, Enter); // any key, then the first entry: Continue
			Assert.True((bool)second.Call("Dogs.Core.GameManager", "IsRequiredToRedumeDungeon"));
			Assert.Equal("dungeon", second.Scene);
			Assert.Equal(saved.gold, (int)second.Get("Dogs.Core.GameManager", "Gold"));
		}

		[Fact]
		public void TheSettingsSlotKeepsLanguageAndVolumesForTheNextRun()
		{
			SaveInTheCamp(folder); // with no game saved the game would take the language from the system's
			var second = new ProgramRun(folder);
			second.Play();
			Assert.Equal("JPN", second.Get("Dogs.Core.SystemConfig", "Language").ToString()); // no settings saved yet
			second.Call("Dogs.Core.SystemConfig", "SetBgmVolume", 30f); // what the sound menu's BGM gauge does
			// any key; Language (fifth: Continue, Load, New Game, Option, Language); the second, English; back
			second.Play(Enter, Down, Down, Down, Down, Enter, Down, Enter, "Cancel KeyBoard");
			Assert.Equal("ENG", second.Get("Dogs.Core.SystemConfig", "Language").ToString());

			var third = new ProgramRun(folder);
			third.Play();
			Assert.Equal("ENG", third.Get("Dogs.Core.SystemConfig", "Language").ToString());
			Assert.Equal(30f, (float)third.Get("Dogs.Core.SystemConfig", "BgmVolume"));
			Assert.Equal(100f, (float)third.Get("Dogs.Core.SystemConfig", "SeVolume"));
		}

		// Slot 1 listed at the title, its file gone before it is loaded: the read ends in an error, and the
		// settings changed after it are saved.
		[Fact]
		public void LoadingASlotWhoseFileIsGoneEndsTheReadAndLaterSavesGoOn()
		{
			SaveInTheCamp(folder);
			var second = new ProgramRun(folder);
			second.Play(Enter, Down, Enter, Down, Enter); // any key; Load; "manual 1"
			File.Delete(Path.Combine(folder, "save_data1"));
			second.Play(Left, Enter); // yes
			Assert.False((bool)second.Call("Garvaren.Core.SaveManager", "IsCurrentSaveLoad"));
			Assert.True((bool)second.Call("Garvaren.Platform.CommonSaveLoad", "IsWriteReadError"));
			// back to the title's menu, on Load; Language, three under it; English; back: the settings slot is written
			second.Play("Cancel KeyBoard", Down, Down, Down, Enter, Down, Enter, "Cancel KeyBoard");
			Assert.Equal("ENG", second.Get("Dogs.Core.SystemConfig", "Language").ToString());
			Assert.True(File.Exists(Path.Combine(folder, "save_data3")));
		}

		// The title's entries, as its menu lists them.
		static List<string> TitleCommands(ProgramRun run)
		{
			var title = run.Call("UnityEngine.Object", "FindObjectOfType", run.T("Garvaren.UI.TitleMenuRoot"));
			var list = (System.Collections.IEnumerable)title.GetType().GetField("listCommand", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(title);
			return list.Cast<object>().Select(c => c.ToString()).ToList();
		}

		[Fact]
		public void DamagedSaveFilesLeaveTheTitleWithoutContinue()
		{
			SaveInTheCamp(folder);
			// slot 1 cut short, as a write broken off; the autosave slot 0 whole in form but its content spoilt
			var file = Path.Combine(folder, "save_data1");
			var bytes = File.ReadAllBytes(file);
			File.WriteAllBytes(file, bytes.Take(100).ToArray());
			for (int i = 40; i < 60; i++) bytes[i] = (byte)'A';
			File.WriteAllBytes(Path.Combine(folder, "save_data0"), bytes);

			var second = new ProgramRun(folder);
			second.Play(Enter);
			Assert.Equal("Title", second.Scene);
			Assert.False((bool)second.Call("Garvaren.Core.SaveManager", "IsSaveDataPresence"));
			Assert.Equal(new[] { "NEW_GAME", "OPTION", "LANGUAGE", "QUIT" }, TitleCommands(second));
			Assert.False(File.Exists(file)); // the game drops the file it cannot read
		}
	}
}
