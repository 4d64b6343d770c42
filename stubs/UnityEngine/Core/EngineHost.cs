// Stand-in for the Unity player loop: the host entry that the start and the tests drive a frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>Roots that Resources (and Addressables) read assets from.</summary>
		public static List<string> DataFolders { get; } = new List<string>();
		public static Object LoadAsset(string path, Type type) => Assets.Load(path, type);

		internal static readonly List<GameObject> live = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour mb, string name, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object o, float at)> destroys = new List<(Object, float)>();
		internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Action<Scene>> sceneRoots = new Dictionary<string, Action<Scene>>();
		internal static List<Component> building;
		internal static int assetMode;
		internal static bool quitting;
		const int Fixed = 0, Start = 1, Update = 2, EndOfFrame = 4, Idle = -1;
		static int phase = Idle;
		static UnitySynchronizationContext context = new UnitySynchronizationContext();
		static readonly Stopwatch pace = new Stopwatch();
		static int paced;

		/// <summary>Fresh world: objects (the old ones' behaviours get OnDisable and OnDestroy), coroutines, scenes (and sceneLoaded listeners), input, clock, random seed and the main thread's context (work posted to the old one is dropped) start anew; data folders and OnSceneLoad callbacks stay.</summary>
		public static void Reset()
		{
			// The old world ends as Unity's play does: its behaviours get OnDisable, then OnDestroy.
			var roots = live.Where(g => !g.destroyed && g.transform.par is null).ToArray();
			foreach (var g in roots) Tree(g, false);
			foreach (var g in roots) Tree(g, true);
			foreach (var g in live) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			live.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear(); asyncOps.Clear();
			chords.Clear(); held.Clear(); ups.Clear(); chordLast = 0;
			building = null; assetMode = 0; quitting = false; phase = Idle;
			context = new UnitySynchronizationContext(); pace.Reset();
			Time.Reset();
			// Random gets the same seed with each fresh world, so runs draw the same numbers,
			// unlike Unity, which seeds Random differently at each start.
			Random.InitState(0);
			Assets.Clear();
			SceneManager.ResetScenes();
		}

		/// <summary>One frame on the main thread's synchronization context (the caller's is put back after): input, pending loads,
		/// FixedUpdate, Start, Update, Invoke, coroutines, posted await continuations, animators, LateUpdate, end of frame, destroys.</summary>
		public static void Step()
		{
			var outer = SynchronizationContext.Current;
			context.thread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(context);
			try { Frame(); }
			finally { SynchronizationContext.SetSynchronizationContext(outer); }
		}

		static void Frame()
		{
			// While an async method awaits (a Task.Delay's timer runs in real time), frames keep Unity's pace of 60 a second.
			if (!context.Awaiting) pace.Reset();
			else
			{
				if (!pace.IsRunning) { pace.Start(); paced = 0; }
				int ms = ++paced * 1000 / 60 - (int)pace.ElapsedMilliseconds;
				if (ms > 0) Thread.Sleep(ms);
			}
			Time._frame++;
			// A frame always counts as 1/60 s of game time, capped by maximumDeltaTime and scaled
			// by timeScale, and unscaled time also moves on by 1/60 s, whatever real time passed;
			// Unity measures the real frame time instead.
			Time._delta = Math.Min(1f / 60f, Time.maximumDeltaTime) * Time.timeScale;
			Time._time += Time._delta;
			Time._unscaled += 1f / 60f;
			StepInput();
			// Every pending AsyncOperation finishes at the start of the next frame, while Unity's
			// take as long as their loading does.
			foreach (var op in asyncOps.ToArray()) { asyncOps.Remove(op); op.Finish(); }
			phase = Fixed;
			// At most eight fixed steps run in one frame, a fixed count, while Unity's limit comes
			// from maximumDeltaTime.
			for (int n = 0; n < 8 && Time.fixedDeltaTime > 0f && Time._fixedTime + Time.fixedDeltaTime <= Time._time + 1e-6f; n++)
			{
				Time._fixedTime += Time.fixedDeltaTime;
				float dt = Time._delta;
				Time._delta = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Triggers();
				RunRoutines(Fixed);
				Time._delta = dt;
			}
			phase = Start;
			for (int n = 0, any = 1; any > 0 && n < 10; n++)
			{
				any = 0;
				foreach (var mb in behaviours.ToArray())
					if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
					{
						mb.started = true; any++;
						if (Call(mb, "Start") is IEnumerator e) StartRoutine(mb, e);
					}
			}
			phase = Update;
			Broadcast("Update");
			foreach (var iv in invokes.ToArray())
				if (iv.at <= Time._time + 1e-5f) { invokes.Remove(iv); if (!iv.mb.destroyed) Call(iv.mb, iv.name); }
			RunRoutines(Update);
			context.Execute();
			Animator.Animate();
			Broadcast("LateUpdate");
			phase = EndOfFrame;
			RunRoutines(EndOfFrame);
			FlushDestroys();
			phase = Idle;
		}

		public static void Run(int frames) { for (int i = 0; i < frames && !quitting; i++) Step(); }
		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !quitting; i++) { if (cond()) return true; Step(); }
			return cond();
		}

		/// <summary>Registers the root behaviours that the start puts in when SceneManager loads the named scene.</summary>
		public static void OnSceneLoad(string sceneName, Action<Scene> putRoots) { sceneRoots[sceneName] = putRoots; }

		// Input device. Each queued entry is a chord, started when the one before is released: names joined
		// by '&' go down together; "name@s" holds that one for s seconds, else for one frame; "-" presses
		// nothing (a wait); "type:text" types the text on the keyboard (TypeText) in one frame. A name reads as held (GetButton/GetAxis) while down, as pressed (GetButtonDown)
		// in its first frame and as released (GetButtonUp) in the frame after its last.
		static readonly Queue<string> chords = new Queue<string>();
		static readonly Dictionary<string, (int down, int last)> held = new Dictionary<string, (int, int)>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, int> ups = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		static int chordLast;
		public static void QueueButtons(IEnumerable<string> names) { foreach (var n in names) chords.Enqueue(n); }
		/// <summary>A queued chord waits or one is still down.</summary>
		public static bool InputBusy => chords.Count > 0 || chordLast > Time._frame;
		public static bool ButtonHeld(string name) => held.ContainsKey(name);
		public static bool ButtonDown(string name) => held.TryGetValue(name, out var h) && h.down == Time._frame;
		public static bool ButtonUp(string name) => ups.TryGetValue(name, out var f) && f == Time._frame;
		public static bool AnyButton(bool firstFrame) => held.Values.Any(h => !firstFrame || h.down == Time._frame);
		static void StepInput()
		{
			int now = Time._frame;
			foreach (var k in held.Where(h => h.Value.last < now).Select(h => h.Key).ToArray()) { held.Remove(k); ups[k] = now; }
			if (chordLast >= now || chords.Count == 0) return;
			chordLast = now;
			string chord = chords.Dequeue();
			if (chord.StartsWith("type:")) { TypeText(chord.Substring(5)); return; }
			foreach (var part in chord.Split('&'))
			{
				int at = part.LastIndexOf('@');
				if (at <= 0 || !float.TryParse(part.Substring(at + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds)) { at = part.Length; seconds = 0f; }
				string name = part.Substring(0, at);
				int frames = Math.Max(1, (int)Math.Round(seconds * 60f));
				chordLast = Math.Max(chordLast, now + frames - 1);
				if (name != "-" && name.Length > 0) held[name] = (now, now + frames - 1);
			}
		}

		// The keyboard's text goes to the input field being edited, else to the one drawn on top, which a click starts editing.
		static void TypeText(string text)
		{
			var field = FindAll(typeof(TMPro.TMP_InputField), false).Cast<TMPro.TMP_InputField>().FirstOrDefault(f => f.editing && f.isActiveAndEnabled)
				?? Drawn().OfType<TMPro.TMP_InputField>().LastOrDefault(f => f.isActiveAndEnabled && f.interactable);
			if (field != null) field.Type(text);
			else Debug.LogWarning("type: no input field is shown");
		}

		internal static void Quit() { if (quitting) return; quitting = true; foreach (var mb in behaviours.ToArray()) Call(mb, "OnApplicationQuit"); }

		// ---- world ----
		internal static List<GameObject> Live() => live;

		internal static void Register(GameObject g)
		{
			if (assetMode > 0) { g.isAsset = true; return; }
			live.Add(g);
			g.sceneHandle = SceneManager.TargetHandle();
		}

		internal static void Added(Component c)
		{
			if (c.go.isAsset) return;
			if (c is MonoBehaviour mb)
			{
				var a = mb.GetType().GetCustomAttribute<DefaultExecutionOrder>(true);
				mb.order = a != null ? a.order : 0;
				// Behaviours of equal execution order run in the order they were added, an order
				// that Unity does not guarantee.
				int i = behaviours.Count;
				while (i > 0 && behaviours[i - 1].order > mb.order) i--;
				behaviours.Insert(i, mb);
			}
			if (building != null) building.Add(c);
			else if (c is MonoBehaviour m) Activate(m);
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (building != null || mb.destroyed || mb.go.isAsset || !mb.go.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb._enabled && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable"); }
		}

		static void Deactivate(MonoBehaviour mb) { if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); } }

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour mb && !b.go.isAsset) { if (b._enabled) Activate(mb); else Deactivate(mb); }
		}

		internal static void ActiveChanged(GameObject g, bool was)
		{
			if (!g.isAsset && g.activeInHierarchy != was) Walk(g, !was, true);
		}
		static void Walk(GameObject g, bool on, bool top)
		{
			if (!top && !g.activeSelf) return;
			foreach (var c in g.components.ToArray())
				if (c is MonoBehaviour mb)
				{
					if (on) Activate(mb);
					else { Deactivate(mb); StopRoutines(mb, r => true); }
				}
			foreach (var k in g.transform.kids.ToArray()) Walk(k.go, on, false);
		}

		internal static void KeepOnLoad(Object o)
		{
			var g = o as GameObject ?? (o as Component)?.go;
			if (g != null && !g.isAsset) g.transform.root.go.sceneHandle = SceneManager.DontDestroyHandle;
		}

		internal static List<object> FindAll(Type type, bool includeInactive)
		{
			var r = new List<object>();
			foreach (var g in live)
			{
				if (g.destroyed || !includeInactive && !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) r.Add(g);
				foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
			}
			return r;
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object o, float t) => destroys.Add((o, Time._time + t));
		static void FlushDestroys()
		{
			foreach (var d in destroys.ToArray())
				if (d.at <= Time._time + 1e-5f) { destroys.Remove(d); DestroyNow(d.o); }
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				if (!g.isAsset) { Tree(g, false); Tree(g, true); }
				Mark(g);
				g.transform.par?.kids.Remove(g.transform);
				live.RemoveAll(x => x.destroyed);
				behaviours.RemoveAll(x => x.destroyed);
			}
			else if (o is Transform) Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Deactivate(mb); StopRoutines(mb, r => true);
					if (mb.awoken) Call(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else { Call(o, "OnDisable"); Call(o, "OnDestroy"); o.destroyed = true; }
		}
		static void Tree(GameObject g, bool destroy)
		{
			foreach (var c in g.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					if (!destroy) { Deactivate(mb); StopRoutines(mb, r => true); }
					else if (mb.awoken) Call(mb, "OnDestroy");
				}
			foreach (var k in g.transform.kids.ToArray()) Tree(k.go, destroy);
		}
		static void Mark(GameObject g)
		{
			g.destroyed = true;
			foreach (var c in g.components) c.destroyed = true;
			foreach (var k in g.transform.kids) Mark(k.go);
		}

		// ---- reflection calls ----
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			// Only methods with no parameters match, so a message that Unity calls with an
			// argument, such as OnApplicationFocus(bool), is never found here.
			for (var t = type; t != null && m == null; t = t.BaseType)
				foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (x.Name == name && x.GetParameters().Length == 0 && !x.IsGenericMethodDefinition) { m = x; break; }
			return methods[(type, name)] = m;
		}
		internal static bool Has(object target, string name) => FindMethod(target.GetType(), name) != null;
		internal static object Call(object target, string name)
		{
			var m = FindMethod(target.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}
		/// <summary>Calls the behaviours live when the phase begins (one enabled during it waits for the next frame's) and still live.</summary>
		static void Broadcast(string name)
		{
			Func<MonoBehaviour, bool> live = mb => mb.started && !mb.destroyed && mb._enabled && mb.go.activeInHierarchy;
			foreach (var mb in behaviours.Where(live).ToArray())
				if (live(mb)) Call(mb, name);
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e)
		{
			if (e == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (mb.destroyed || mb.go.isAsset || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb, root = e };
			c.stack.Push(e);
			routines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (var c in routines) if (ReferenceEquals(c.owner, mb) && !c.done && which(c)) { c.done = c.stopped = true; c.stack.Clear(); }
		}

		static void Advance(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.done = true; c.stack.Clear(); return; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator ie && !(y is CustomYieldInstruction)) { c.stack.Push(ie); continue; }
				if (y is Coroutine co && co.done && !co.stopped) continue;
				c.wait = y; c.yieldFrame = Time._frame; c.yieldPhase = phase;
				if (y is WaitForSeconds w) c.resumeAt = Time._time + w.seconds;
				if (y is WaitForSecondsRealtime r) r.Begin();
				return;
			}
			// As in Unity, a coroutine waiting on this one goes on at once, in the same pass.
			c.done = true;
			foreach (var w in routines.ToArray())
				if (!w.done && ReferenceEquals(w.wait, c) && !w.owner.destroyed && w.owner.go.activeInHierarchy) { w.wait = null; Advance(w); }
		}

		static bool Ready(Coroutine c, int ph)
		{
			switch (c.wait)
			{
				case WaitForEndOfFrame _: return ph == EndOfFrame && (Time._frame > c.yieldFrame || c.yieldPhase < EndOfFrame);
				// WaitForFixedUpdate resumes only in a fixed step of a later frame, while Unity
				// resumes it after the next fixed step, even one later in the same frame.
				case WaitForFixedUpdate _: return ph == Fixed && Time._frame > c.yieldFrame;
			}
			if (ph != Update) return false;
			switch (c.wait)
			{
				case Coroutine co: return co.done;
				case AsyncOperation op: return op.isDone;
				case WaitForSeconds _: return Time._frame > c.yieldFrame && Time._time + 1e-5f >= c.resumeAt;
				case CustomYieldInstruction cy: return Time._frame > c.yieldFrame && !cy.keepWaiting;
				default: return Time._frame > c.yieldFrame;
			}
		}

		static void RunRoutines(int ph)
		{
			foreach (var c in routines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				if (Ready(c, ph)) Advance(c);
			}
			routines.RemoveAll(c => c.done);
		}
	}
}
