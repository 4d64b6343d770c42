using Garvaren.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Event scripts are PlayMaker FSMs built from the project's actions: ScreenFade must hold its
	// state until the fade ends when told to wait, pass at once when not, and fade 1 s when no time is set.
	[Collection("EngineHost")]
	public class PlayMakerActionTests
	{
		[Fact]
		public void ScreenFadeHoldsTheStateUntilTheScreenIsBlack()
		{
			World.Dogs("Fsm");
			SceneFadeManager.FadeIn(-1f); // a fade left by an earlier test ends first
			EngineHost.RunUntil(() => !SceneFadeManager.IsFading(), 5);
			var fsm = new GameObject("Event").AddComponent<PlayMakerFSM>();
			fsm.SetFsmTemplate(Resources.Load<FsmTemplate>("EventScript/FadeOutIn"));

			EngineHost.Run(28); // 0.5 s fade out
			Assert.Equal("Fade", fsm.ActiveStateName);
			Assert.True(SceneFadeManager.IsFading());
			Assert.True(EngineHost.RunUntil(() => fsm.ActiveStateName == "Done", 4));
			// The fade in (no time given: 1 s) does not wait, so the FSM is done while it runs.
			Assert.True(SceneFadeManager.IsFading());
			EngineHost.Run(55);
			Assert.True(SceneFadeManager.IsFading());
			Assert.True(EngineHost.RunUntil(() => !SceneFadeManager.IsFading(), 8));
			Assert.False(SceneFadeManager.IsBlackOut());
		}
	}
}
