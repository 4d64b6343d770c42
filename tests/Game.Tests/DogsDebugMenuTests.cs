using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	// The Dogs debug menu: in the dungeon, with no other menu open, the DebugMenu button opens it and
	// the same button closes it again; its commands act on the game. A run of its own: the way into
	// the dungeon saves the game.
	[Collection("EngineHost")]
	public class DogsDebugMenuTests : IDisposable
	{
		const string Enter = "Decide KeyBoard";

		readonly string folder = Path.Combine(Path.GetTempPath(), "dogs-debug-" + Guid.NewGuid().ToString("N"));
		public void Dispose() { if (Directory.Exists(folder)) Directory.Delete(folder, true); }

		[Fact]
		public void TheDebugMenuButtonOpensAndClosesTheDebugMenu()
		{
			var run = new ProgramRun(folder);
			run.Play(Enter, Enter, Enter);
			Assert.Equal("dungeon", run.Scene);
			dynamic menus = run.Get("Garvaren.UI.MenuManager", "Instance");
			run.Press("DebugMenu");
			Assert.True((bool)menus.IsDebugMenuOpen());
			run.Press(Enter);	// its first command: gold to the maximum
			Assert.Equal(999999999, run.Gold);
			run.Press("DebugMenu");
			Assert.False((bool)menus.IsDebugMenuOpen());
		}
	}
}
