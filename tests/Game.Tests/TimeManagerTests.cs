using Garvaren.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Game time: TimeManager's coroutine feeds SystemTime and InGameTime each frame; a pause (counted)
	// stops both and the engine's timeScale, and InGameTime's own scale slows only the game.
	[Collection("EngineHost")]
	public class TimeManagerTests
	{
		[Fact]
		public void PausesStackAndInGameTimeFollowsItsScaleAndTheSystemPause()
		{
			EngineHost.Reset();
			var sys = TimeManager.SystemTime;
			var game = TimeManager.InGameTime;
			while (sys.IsStopped) sys.Resume(); // a pause left by an earlier test
			TimeManager.Start();
			try
			{
				double s0 = sys.Elapsed, g0 = game.Elapsed;
				EngineHost.Run(60);
				Assert.Equal(1.0, sys.Elapsed - s0, 3);
				Assert.Equal(1.0, game.Elapsed - g0, 3);

				game.TimeScale = 0.5f;
				EngineHost.Run(60);
				Assert.Equal(2.0, sys.Elapsed - s0, 3);
				Assert.Equal(1.5, game.Elapsed - g0, 3);
				Assert.Equal(1f, Time.timeScale);

				sys.Pause(); sys.Pause(); sys.Resume();
				EngineHost.Run(30);
				Assert.Equal(0f, Time.timeScale);
				Assert.Equal(0f, game.DeltaTime);
				Assert.Equal(1.5, game.Elapsed - g0, 3);

				sys.Resume(); sys.Resume(); // one Resume too many must not leave a credit
				EngineHost.Run(30);
				Assert.Equal(1f, Time.timeScale);
				Assert.Equal(1.75, game.Elapsed - g0, 3);
				sys.Pause();
				EngineHost.Step();
				Assert.Equal(0f, Time.timeScale);
			}
			finally
			{
				game.TimeScale = 1f;
				while (sys.IsStopped) sys.Resume();
			}
		}
	}
}
