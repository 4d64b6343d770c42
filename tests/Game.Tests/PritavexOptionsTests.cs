using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	// The Pritavex options and the system menu: an option set at the title or in the system menu is kept in
	// the system slot and applied on the next start of the program; the system menu's quit returns to the
	// title; the debug menu's Graphic tab changes the post-processing volume.
	[Collection("EngineHost")]
	public class PritavexOptionsTests
	{
		static ProgramRun Launch(string folder)
		{
			var run = new ProgramRun();
			run.Call("Start.Program", "Launch", "pritavex", World.Root, folder);
			return run;
		}

		[Fact]
		public void TheBrightnessSetAtTheTitleIsAppliedOnTheNextStart()
		{
			var folder = Path.Combine(Path.GetTempPath(), "pritavex-options-" + Guid.NewGuid().ToString("N"));
			var first = Launch(folder);
			// any button, Option, Display, down to Brightness, one step brighter, then back out (saving the system slot)
			first.Play("Decide", "Cursor Down", "Decide", "Cursor Down", "Decide", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Right", "Cancel", "Cancel");
			Assert.Equal(1, (int)((dynamic)first.Get("Pritavex.Core.GameManager", "Instance")).Brightness);

			var second = Launch(folder);
			second.Play();
			Assert.Equal(1, (int)((dynamic)second.Get("Pritavex.Core.GameManager", "Instance")).Brightness);
			// the brightness filter reads it at its start: the fourth step of its table, written inverted for the shader
			dynamic filter = second.Find("Pritavex.Core.BrightnessController").transform.Find("Filter").gameObject;
			Assert.True(filter.activeSelf);
			Assert.Equal(1f / 1.25f, (float)filter.GetComponent(second.T("UnityEngine.UI.Image")).material.GetFloat("_GammaInv"), 4);
		}

		[Fact]
		public void TheBgmVolumeLoweredInTheSystemMenuIsReadOnTheNextStart()
		{
			var folder = Path.Combine(Path.GetTempPath(), "pritavex-volume-" + Guid.NewGuid().ToString("N"));
			var first = Launch(folder);
			// on the map: the system menu's Option, its Audio page, down to BGM, one step lower, then back out (saving the system slot)
			first.Play("Decide", "Decide", "-@3", "OpenSystemMenu", "Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Down", "Decide");
			Assert.Contains("T: Bgm", first.Screen);
			first.Act("Cursor Down", "Cursor Left", "Cancel", "Cancel", "-@2");
			Assert.Equal(80f, (float)((dynamic)first.Get("Pritavex.Core.GameManager", "Instance")).BgmVolume);

			var second = Launch(folder);
			second.Play();
			Assert.Equal(80f, (float)((dynamic)second.Get("Pritavex.Core.GameManager", "Instance")).BgmVolume);
		}

		[Fact]
		public void QuitInTheSystemMenuReturnsToTheTitle()
		{
			var run = Launch(Path.Combine(Path.GetTempPath(), "pritavex-quit-" + Guid.NewGuid().ToString("N")));
			run.Play("Decide", "Decide");
			Assert.Equal("OP_map", run.Scene);
			// the list wraps: up from Save is Quit; its dialog opens on No, and Yes is above it
			run.Press("OpenSystemMenu", "Cursor Up", "Decide", "Cursor Up", "Decide");
			Assert.True(run.RunUntil(() => run.Scene == "Title", 60 * 10));
		}

		[Fact]
		public void TheDebugMenusGraphicTabTurnsTheVolumesBloomOff()
		{
			var run = Launch(Path.Combine(Path.GetTempPath(), "pritavex-graphic-" + Guid.NewGuid().ToString("N")));
			run.Play("Decide", "Decide", "-@3", "OnDebug&DebugMenu");
			// the Graphic tab, fifteenth under Time: its effects list on the post-processing volume's profile
			for (int i = 0; i < 14; i++) run.Act("Cursor Down");
			run.Act("Decide");
			Assert.Contains("Text: Bloom", run.Screen);
			Assert.Contains("Text: Enabled: true", run.Screen);
			// Bloom (third), into its list, then its Enabled entry
			run.Act("Cursor Down", "Cursor Down", "Decide", "Decide");
			Assert.Contains("Text: Enabled: false", run.Screen);
			dynamic volume = run.Find("UnityEngine.Rendering.PostProcessing.PostProcessVolume");
			Assert.False((bool)volume.profile.settings[2].enabled.value);
		}
	}
}
