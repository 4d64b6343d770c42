using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Loader;

namespace Game.Tests
{
	// One run of the program with the start, the game and the engine stand-in loaded afresh, as a new
	// process would have them: a run leaves static state (saves, flags, the save folder) that would
	// steer a later run in the same load context.
	sealed class ProgramRun : AssemblyLoadContext
	{
		static readonly string Dir = Path.GetDirectoryName(typeof(Start.Program).Assembly.Location);

		public ProgramRun() : base(true) { }

		/// <summary>A Dogs run launched through the start, reading and writing the given save folder.</summary>
		public ProgramRun(string saveFolder) : this() => Call("Start.Program", "Launch", "dogs", World.Root, saveFolder);

		protected override Assembly Load(AssemblyName name) =>
			name.Name is "Start" or "Game" or "Stubs" ? LoadFromAssemblyPath(Path.Combine(Dir, name.Name + ".dll")) : null;

		public Type T(string name) => LoadFromAssemblyName(new AssemblyName(name.StartsWith("UnityEngine") ? "Stubs" : name.StartsWith("Start") ? "Start" : "Game")).GetType(name, true);

		// A static method of the run's own code, its optional parameters left to their defaults.
		public object Call(string type, string method, params object[] args)
		{
			var m = T(type).GetMethods(BindingFlags.Public | BindingFlags.Static)
				.Where(x => x.Name == method && !x.IsGenericMethodDefinition && x.GetParameters().Length >= args.Length).OrderBy(x => x.GetParameters().Length).First();
			return m.Invoke(null, args.Concat(Enumerable.Repeat(Type.Missing, m.GetParameters().Length - args.Length)).ToArray());
		}

		public object Get(string type, string member, params Type[] generic)
		{
			var t = T(type);
			if (generic.Length > 0) t = t.MakeGenericType(generic);
			return t.GetProperty(member, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
		}

		/// <summary>Runs <paramref name="act"/> once, as the named scene first loads (to put in the state earlier play leaves).</summary>
		public void OnFirstLoad(string scene, Action act)
		{
			bool done = false;
			OnSceneLoaded(name => { if (done || name != scene) return; done = true; act(); });
		}

		/// <summary>Calls back with the scene's name each time one loads in this run.</summary>
		public void OnSceneLoaded(Action<string> loaded) => On("UnityEngine.SceneManagement.SceneManager", "sceneLoaded", args => loaded((string)((dynamic)args[0]).name));

		/// <summary>Calls back with the arguments each time the type's static event is raised in this run.</summary>
		public void On(string type, string eventName, Action<object[]> raised)
		{
			var ev = T(type).GetEvent(eventName);
			var ps = ev.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
			var args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
			ev.AddEventHandler(null, Expression.Lambda(ev.EventHandlerType, Expression.Invoke(Expression.Constant(raised), args), ps).Compile());
		}

		/// <summary>Each argument as the start plays it (held buttons, chords, waits), without the start's wait before.</summary>
		public void Act(params string[] args)
		{
			foreach (var a in args) Call("Start.Program", "Act", a, 30);
		}

		/// <summary>The screen print's lines now.</summary>
		public string[] Screen => ((IEnumerable<string>)Call("UnityEngine.EngineHost", "ScreenText")).ToArray();

		public dynamic Find(string type) => Call("UnityEngine.Object", "FindObjectOfType", T(type));
		public void Run(int frames) => Call("UnityEngine.EngineHost", "Run", frames);
		public bool RunUntil(Func<bool> cond, int frames) => (bool)Call("UnityEngine.EngineHost", "RunUntil", cond, frames);
		/// <summary>Each button in turn, with the start's wait before and half a second between.</summary>
		public void Play(params string[] buttons) => Call("Start.Program", "Play", buttons, 30);
		/// <summary>Each button in turn, half a second apart, without the start's wait.</summary>
		public void Press(params string[] buttons) { foreach (var b in buttons) { Call("UnityEngine.EngineHost", "QueueButtons", (IEnumerable<string>)new[] { b }); Run(30); } }
		public string Scene => (string)((dynamic)Call("UnityEngine.SceneManagement.SceneManager", "GetActiveScene")).name;
		public int Floor => (int)Call("Dogs.Map.DungeonManager", "GetNowFloor");
		public int Flag(string name) => (int)Call("Garvaren.Core.FlagManager", "GetIntegerFlag", name);
		public int Gold => (int)T("Dogs.Core.GameManager").GetProperty("Gold").GetValue(null);
		public bool Enabled(dynamic c) => c.GetComponent(T("UnityEngine.Collider")).enabled;
		public dynamic Vector(float x, float z) => Activator.CreateInstance(T("UnityEngine.Vector3"), x, 0f, z);
		public dynamic Turn(float y) => Call("UnityEngine.Quaternion", "Euler", 0f, y, 0f);
	}
}
