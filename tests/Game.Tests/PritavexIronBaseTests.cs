using System;
using System.IO;
using System.Linq;
using Pritavex.Core;
using Pritavex.UI;
using Pritavex.UI.MainMenu;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The iron base's menus from the start: its field objects' scripts open the top menu, the bar and
	// the jukebox, and closing each hands the field back.
	[Collection("EngineHost")]
	public class PritavexIronBaseTests
	{
		/// <summary>New Game through the start, the road to the iron base and its greeting, then the given buttons.</summary>
		static void AtTheIronBase(params string[] buttons)
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-ib-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			Start.Program.Play(new[] { "Decide", "Decide", "-@3", "-Move Vertical@5.5", "-@3", "Decide", "Decide", "-@2" }.Concat(buttons));
		}

		static string Screen => string.Join(" / ", EngineHost.ScreenText());

		[Fact]
		public void TheCounterTheBarAndTheJukeBoxOpenFromTheirPlaces()
		{
			// the counter a second's walk to the left
			AtTheIronBase("-Move Horizontal@1", "Interact");
			Assert.Contains("T: Shop / T: Garage / T: Go out", Screen);
			Assert.True(GameManager.Instance.IsUserControlLocked);
			Start.Program.Play(new[] { "Cancel" });
			Assert.Null(UnityEngine.Object.FindObjectOfType<IronBaseMenuTop>());
			Assert.False(GameManager.Instance.IsUserControlLocked);

			// the bar a second's walk ahead of the arrival: the house beer ordered
			AtTheIronBase("+Move Vertical@1", "Interact");
			Assert.Contains("T: Beer", Screen);
			Start.Program.Play(new[] { "Decide" });
			Assert.Null(UnityEngine.Object.FindObjectOfType<BarMenu>());
			Assert.Equal(1, GameManager.Instance.GetIntegerFlag("SF_ORDERED_ALCOHOL_FIRST_TIME"));
			Assert.False(GameManager.Instance.IsUserControlLocked);

			// the jukebox to the bar's left: its first record played
			Start.Program.Play(new[] { "-Move Horizontal@1", "Interact", "Decide" });
			Assert.Contains("T: Outpost blues", Screen);
			Assert.True(UnityEngine.Object.FindObjectsOfType<JukeBoxMenuElement>().Single(e => e.ItemId == "REC_010").IsPlay);
			Start.Program.Play(new[] { "Cancel" });
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}
	}
}
