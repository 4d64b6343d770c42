using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// The Dogs option pages from the title: a volume changed on the audio page and a language chosen
	// on the language page are kept in the settings slot for the next run; and the list rule that
	// turns a menu's pages.
	[Collection("EngineHost")]
	public class DogsOptionTests : IDisposable
	{
		const string Enter = "Decide KeyBoard", Back = "Cancel KeyBoard", Down = "-Move Vertical";

		readonly string folder = Path.Combine(Path.GetTempPath(), "dogs-option-" + Guid.NewGuid().ToString("N"));
		public void Dispose() { if (Directory.Exists(folder)) Directory.Delete(folder, true); }

		// The texts shown: the active labels.
		static List<string> Shown(ProgramRun run) =>
			((Array)run.Call("UnityEngine.Object", "FindObjectsOfType", run.T("Garvaren.UI.MenuText"))).Cast<dynamic>()
				.Where(t => (bool)t.gameObject.activeInHierarchy).Select(t => (string)t.text).ToList();

		[Fact]
		public void AVolumeAndALanguageChosenOnTheOptionPagesAreKeptForTheNextRun()
		{
			// a new game, until it has autosaved on its way to the first dungeon (with no game saved,
			// each launch takes the system's language); the settings slot starts in Japanese
			var first = new ProgramRun(folder);
			first.Play(Enter, Enter, Enter);
			Assert.True(first.RunUntil(() => File.Exists(Path.Combine(folder, "save_data0")), 60 * 30));

			var second = new ProgramRun(folder);
			// any key; Option (fourth: Continue, Load, New Game, Option); Audio (second); BGM one step down; back, back
			second.Play(Enter, Down, Down, Down, Enter, "Cursor Down", Enter, "Cursor Left", Back, Back);
			Assert.Equal(80f, (float)second.Get("Dogs.Core.SystemConfig", "BgmVolume"));
			Assert.Contains("はじめから", Shown(second));
			// Language (under Option); the second, English: the screen changes at once
			second.Play(Down, Enter, "Cursor Down", Enter);
			Assert.Equal("ENG", second.Get("Dogs.Core.SystemConfig", "Language").ToString());
			Assert.Contains("Current language: English", Shown(second));
			Assert.Contains("New Game", Shown(second));
			Assert.DoesNotContain("はじめから", Shown(second));
			second.Play(Back);

			var third = new ProgramRun(folder);
			third.Play();
			Assert.Equal("ENG", third.Get("Dogs.Core.SystemConfig", "Language").ToString());
			Assert.Equal(80f, (float)third.Get("Dogs.Core.SystemConfig", "BgmVolume"));
			// the audio page shows the kept volume: its BGM gauge at the fourth of five steps
			third.Play(Enter, Down, Down, Down, Enter, "Cursor Down", Enter);
			var audio = third.Find("Garvaren.UI.AudioSettingsMenu");
			dynamic gauge = ((object)audio).GetType().GetField("bgmGauge", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(audio);
			Assert.Equal(4, (int)((object)gauge).GetType().GetField("_level", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gauge));
		}

		// Another language chosen in Options (the title's Language, a new launch being needed to see it
		// everywhere): the next run continues into the camp with the texts of that language and the camp's
		// status HUD, which names the dog in it. Each language the list offers has its font table and its
		// rows in the masters.
		[Fact]
		public void AnotherLanguageChosenInOptionsStartsTheNextRunIntoTheCampWithItsTexts()
		{
			// a game saved in the camp by its menu: Save (second row), the first slot, Yes
			var camp = DogsItemTests.ToTheCamp();
			camp.Play("Cursor Down", Enter, Enter, "Cursor Left", Enter);
			string saves = (string)camp.Get("UnityEngine.Application", "persistentDataPath");
			Assert.True(File.Exists(Path.Combine(saves, "save_data1")));

			// any key; Language (fifth: Continue, Load, New Game, Option, Language); 한글, the last of five; back
			var choose = new ProgramRun(saves);
			choose.Play(Enter, Down, Down, Down, Down, Enter, "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", Enter, Back);
			Assert.Equal("KOR", choose.Get("Dogs.Core.SystemConfig", "Language").ToString());

			// any key; Continue: without a fault (the texts load the language's font table)
			var next = new ProgramRun(saves);
			var faults = new List<string>();
			next.On("UnityEngine.Application", "logMessageReceived", log => { if (log[2].ToString() == "Exception") faults.Add((string)log[0]); });
			next.Play(Enter, Enter);
			Assert.Empty(faults);
			Assert.Equal(("Camp", "KOR"), (next.Scene, next.Get("Dogs.Core.SystemConfig", "Language").ToString()));
			string dog = ((dynamic)next.Get("Dogs.Core.MasterManager", "Characters")).Find("DC001").PublicName;
			Assert.Contains("_playerName: " + dog, next.Screen);
			Assert.Contains((string)next.Call("Garvaren.UI.UiUtils", "GetTextMessageMaster", "QUEST_MENU_TITLE"), Shown(next));
			Assert.DoesNotContain("出撃", Shown(next));
		}

		// The Buttons page opens on the plate of the stored swap (on a PC the game starts swapped: the
		// B button decides), so moving to the other plate, the A button, unswaps it.
		[Fact]
		public void TheButtonsPageOpensOnTheStoredSwapAndTheOtherPlateChangesIt()
		{
			var run = new ProgramRun(folder);
			run.Play(Enter, Down, Enter, "Cursor Down", "Cursor Down", Enter);	// any key; Option; Buttons (third)
			Assert.True((bool)run.Call("Dogs.Core.GameManager", "IsControllerButtonSwap"));
			run.Play("Cursor Left");
			Assert.False((bool)run.Call("Dogs.Core.GameManager", "IsControllerButtonSwap"));
		}

		// A list shows three rows a page: moving down past a page's last row turns to the next page
		// (a page of one row too), past the last page back to the first, and up past the first row
		// to the last page's last row; left or right moves nowhere. The title's option list has four rows.
		[Fact]
		public void MovingPastAPagesEdgeTurnsThePageAndSidewaysMovesNowhere()
		{
			var run = new ProgramRun(folder);
			run.Play(Enter, Down, Enter);
			var root = run.Find("Garvaren.UI.OptionMenuRoot");
			dynamic module = ((object)root).GetType().GetField("_optionRootMenuList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(root);
			Func<string> focused = () => (string)module.GetComponent(run.T("Garvaren.UI.MenuCursorBase")).Current.name;
			Func<string, string> row = id => "Factor:" + (string)run.Call("Garvaren.UI.UiUtils", "GetTextMessageMaster", id);
			Assert.Equal(row("OPTION_DISPLAY_TITLE"), focused());
			Assert.Equal("1/2", (string)module.GetPageCountText());
			run.Press("Cursor Left", "Cursor Right");
			Assert.Equal(row("OPTION_DISPLAY_TITLE"), focused());
			run.Press("Cursor Down", "Cursor Down", "Cursor Down");
			Assert.Equal(row("OPTION_CONTROLLER_TITLE"), focused());
			Assert.Equal("2/2", (string)module.GetPageCountText());
			run.Press("Cursor Down");
			Assert.Equal(row("OPTION_DISPLAY_TITLE"), focused());
			run.Press("Cursor Up");
			Assert.Equal(row("OPTION_CONTROLLER_TITLE"), focused());
			run.Press("Cursor Up");
			Assert.Equal(row("OPTION_BUTTON_SETTINGS_TITLE"), focused());
			// the row reached on the second page opens its own page
			run.Press("Cursor Down", Enter);
			Assert.True((bool)((dynamic)run.Get("Garvaren.UI.MenuManager", "Instance")).IsActiveMenuID((dynamic)Enum.Parse(run.T("Garvaren.UI.MenuManager+MenuID"), "CONTROLLER_GUIDE")));
		}
	}
}
