// Stand-in for UnityEngine's Debug, Random, Application and Input (log to the console, seeded random, the host's device).
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error, Warning, Log, Exception }

	public enum SystemLanguage { English, Japanese, Korean, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string s = message?.ToString() ?? "Null";
			Console.WriteLine(type == LogType.Log ? s : type + ": " + s);
			Application.Raise(s, type);
		}
		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
		/// <summary>
		/// Empty in this stub, so nothing is drawn; Unity draws the line in the editor's Scene
		/// view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with a fixed zero, so every run gives the same sequence unless InitState is
		/// called; Unity seeds from the clock at startup.
		/// </summary>
		static System.Random rng = new System.Random(0);
		public static void InitState(int seed) => rng = new System.Random(seed);
		public static int Range(int minInclusive, int maxExclusive) =>
			maxExclusive > minInclusive ? minInclusive + rng.Next(maxExclusive - minInclusive) : maxExclusive < minInclusive ? minInclusive - rng.Next(minInclusive - maxExclusive) : minInclusive;
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
		/// <summary>
		/// NextDouble is below 1, so this value never reaches 1 and the float Range never returns
		/// its maximum exactly; in Unity both ends are inclusive.
		/// </summary>
		public static float value => (float)rng.NextDouble();
		public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// The stack trace argument is always empty in this stub; Unity passes the stack trace of
		/// the logged message.
		/// </summary>
		internal static void Raise(string s, LogType t) => logMessageReceived?.Invoke(s, "", t);

		static string _persistent;
		/// <summary>Where saves go; the start or a test sets it (default: a folder under the temp directory).</summary>
		public static string persistentDataPath
		{
			get { if (_persistent == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "standin-persistent"); return _persistent; }
			set { _persistent = value; Directory.CreateDirectory(value); }
		}
		public static bool isPlaying => true;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static void Quit() => EngineHost.Quit();
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) => EngineHost.ButtonHeld(key.ToString());
		public static bool GetKey(string name) => EngineHost.ButtonHeld(name);
		public static bool GetKeyDown(KeyCode key) => EngineHost.ButtonDown(key.ToString());
		public static bool GetKeyDown(string name) => EngineHost.ButtonDown(name);
		public static bool GetKeyUp(KeyCode key) => EngineHost.ButtonUp(key.ToString());
		public static bool GetKeyUp(string name) => EngineHost.ButtonUp(name);
		public static bool GetButton(string buttonName) => EngineHost.ButtonHeld(buttonName);
		public static bool GetButtonDown(string buttonName) => EngineHost.ButtonDown(buttonName);
		public static bool GetButtonUp(string buttonName) => EngineHost.ButtonUp(buttonName);
		/// <summary>1 while the axis name (or "+name") is held, -1 while "-name" is, else 0.</summary>
		public static float GetAxis(string axisName) => EngineHost.ButtonHeld(axisName) || EngineHost.ButtonHeld("+" + axisName) ? 1f : EngineHost.ButtonHeld("-" + axisName) ? -1f : 0f;
		public static float GetAxisRaw(string axisName) => GetAxis(axisName);
		public static bool GetMouseButton(int button) => EngineHost.ButtonHeld("Mouse" + button);
		public static bool GetMouseButtonDown(int button) => EngineHost.ButtonDown("Mouse" + button);
		public static bool GetMouseButtonUp(int button) => EngineHost.ButtonUp("Mouse" + button);
		public static bool anyKey => EngineHost.AnyButton(false);
		public static bool anyKeyDown => EngineHost.AnyButton(true);
		/// <summary>
		/// Fixed at zero in this stub, as is the scroll delta, and the joystick list below is
		/// always empty; Unity reports the real device.
		/// </summary>
		public static Vector3 mousePosition => Vector3.zero;
		public static Vector2 mouseScrollDelta => Vector2.zero;
		public static string[] GetJoystickNames() => new string[0];
	}

	/// <summary>The keys the project names; Input reads the host device's button of the member's name.</summary>
	public enum KeyCode { None, E, Escape, F7, L, LeftAlt, Q, R, RightAlt, Space, T }
}
