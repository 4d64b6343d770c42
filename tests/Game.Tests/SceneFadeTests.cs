using Garvaren.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Scene changes of both games wait on SceneFadeManager: a fade must take its given time in the
	// frame loop (unscaled, 60 frames a second), and the loading screen shows only on a long black.
	[Collection("EngineHost")]
	public class SceneFadeTests
	{
		// The fade state is static and outlives a world: end whatever fade an earlier test left.
		static void Clear()
		{
			World.Dogs();
			SceneFadeManager.FadeOut(-1f);
			EngineHost.RunUntil(() => !SceneFadeManager.IsFading(), 5);
			SceneFadeManager.FadeIn(-1f);
			EngineHost.RunUntil(() => !SceneFadeManager.IsFading(), 5);
		}

		static Transform Canvas() => GameObject.Find("[CanvasFade]").transform;

		[Fact]
		public void FadeOutTakesItsSecondsAndEndsOpaqueEvenWhenTheGameIsPaused()
		{
			Clear();
			Time.timeScale = 0f; // the next World.Dogs() puts it back
			SceneFadeManager.FadeOut(0.5f);
			EngineHost.Run(29);
			Assert.True(SceneFadeManager.IsFading());
			Assert.False(SceneFadeManager.IsBlackOut());
			Assert.InRange(Canvas().Find("ImageFade").GetComponent<Image>().color.a, 0.9f, 0.99f);
			EngineHost.Run(2);
			Assert.False(SceneFadeManager.IsFading());
			Assert.True(SceneFadeManager.IsBlackOut());
			Assert.Equal(Color.black, Canvas().Find("ImageFade").GetComponent<Image>().color);
		}

		[Fact]
		public void FadeInCalledDuringAFadeOutEndsClear()
		{
			Clear();
			SceneFadeManager.FadeOut(1f);
			EngineHost.Run(20);
			SceneFadeManager.FadeIn(0.25f);
			Assert.True(EngineHost.RunUntil(() => !SceneFadeManager.IsFading(), 60));
			Assert.False(SceneFadeManager.IsBlackOut());
			Assert.Equal(0f, Canvas().Find("ImageFade").GetComponent<Image>().color.a);
		}

		[Fact]
		public void FadeOutCalledDuringAFadeInEndsBlack()
		{
			Clear();
			SceneFadeManager.FadeOut(-1f);
			EngineHost.Step();
			SceneFadeManager.FadeIn(1f);
			EngineHost.Run(20);
			SceneFadeManager.FadeOut(0.25f);
			Assert.True(EngineHost.RunUntil(() => !SceneFadeManager.IsFading(), 60));
			Assert.True(SceneFadeManager.IsBlackOut());
			Assert.True(Canvas().GetComponent<Canvas>().enabled);
			Assert.Equal(Color.black, Canvas().Find("ImageFade").GetComponent<Image>().color);
		}

		[Fact]
		public void LoadingScreenShowsOnlyAfterTheScreenStaysBlackLongerThanTheWaitAndGoesWithTheFadeIn()
		{
			Clear();
			SceneFadeManager.FadeOut(-1f);
			EngineHost.Step();
			Assert.True(SceneFadeManager.IsBlackOut());
			GameObject loading = null;
			foreach (Transform t in Canvas()) if (t.name != "ImageFade") loading = t.gameObject;
			Assert.NotNull(loading);
			EngineHost.Run(57); // NOW_LOADING_WAIT is 1 s in the shipped constants
			Assert.False(loading.activeSelf);
			EngineHost.Run(4);
			Assert.True(loading.activeSelf);
			SceneFadeManager.FadeIn(0.25f);
			EngineHost.Step();
			Assert.False(loading.activeSelf);
			EngineHost.RunUntil(() => !SceneFadeManager.IsFading(), 30);
			Assert.False(SceneFadeManager.IsBlackOut());
			Assert.False(Canvas().GetComponent<Canvas>().enabled);
		}
	}
}
