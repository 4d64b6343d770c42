using System.Collections.Generic;
using Garvaren.ScriptEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The Dogs script engine's callback: a script that is not there answers -1 at once; one that runs
	// answers once, with the value its end passes, and its runner goes; a callback into a destroyed
	// behaviour is dropped. Pritavex's engine resumes system time only for a sender that paused it.
	[Collection("EngineHost")]
	public class EventScriptEngineTests
	{
		class Listener : MonoBehaviour
		{
			public readonly List<int> Got = new List<int>();
			public void Answer(int value) => Got.Add(value);
		}

		[Fact]
		public void AScriptAnswersOnceWithItsEndsValueAndAMissingOneAtOnceWithMinusOne()
		{
			World.Dogs("Fsm");
			var got = new List<int>();
			EventScriptEngine.Call("NoSuchScript", got.Add);
			Assert.Equal(new[] { -1 }, got);

			EventScriptEngine.Call("Finish7", got.Add);
			var runner = GameObject.Find("[EventScriptEngine]").transform.GetChild(0).gameObject;
			EngineHost.Run(6);
			Assert.Equal(new[] { -1 }, got);	// still waiting
			EngineHost.Run(20);
			Assert.Equal(new[] { -1, 7 }, got);
			Assert.True(runner == null);
			EngineHost.Run(20);
			Assert.Equal(new[] { -1, 7 }, got);

			var listener = new GameObject("Listener").AddComponent<Listener>();
			Object.Destroy(listener.gameObject);
			EngineHost.Run(1);
			EventScriptEngine.Call("NoSuchScript", listener.Answer);
			Assert.Empty(listener.Got);
		}

		[Fact]
		public void PritavexsSystemTimeResumesOnlyForASenderThatPausedIt()
		{
			Start.Program.Launch("pritavex", World.Root, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pritavex-engine-" + System.Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			Start.Program.Play(new[] { "Decide", "Decide", "-@3" });
			var engine = Pritavex.ScriptEngine.EventScriptEngine.Instance;
			var time = Pritavex.Core.TimeManager.SystemTime;
			GameObject menu = new GameObject("Menu"), talk = new GameObject("Talk");
			engine.PauseSystemTime(menu);
			engine.PauseSystemTime(talk);
			engine.ResumeSystemTime(talk);
			engine.ResumeSystemTime(talk);	// it holds no pause now
			engine.ResumeSystemTime(null);
			Assert.True(time.IsStopped);
			engine.ResumeSystemTime(menu);
			Assert.False(time.IsStopped);
		}
	}
}
