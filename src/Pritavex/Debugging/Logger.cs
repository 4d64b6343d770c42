/*
 * Collects log lines in a static queue and mirrors each to the Unity console, through LogWarning
 * or LogError for those two levels and Log otherwise. Each severity has a public method marked
 * Conditional, so its calls vanish from builds that define none of its symbols. That method passes
 * its format, up to eight arguments and the compiler-filled caller file, line and member to a
 * private overload, which builds the text and calls Output. Most levels use MakeText for a frame,
 * tag and caller prefix, while Battle and the three Action methods build shorter prefixes
 * themselves. Start collects a text component from each child object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System;
using System.Diagnostics;
using Pritavex.Core;
using Debug = UnityEngine.Debug;

namespace Pritavex.Debugging {
	/// <summary>
	/// The Conditional lists nest: each level's public method carries its own symbol plus those of
	/// every more verbose level, so defining one symbol enables that level and all more severe
	/// ones. For example, LOG_INFO enables Info, Battle, Important, Warning and Error but leaves
	/// UiLog, Trace, Debug and the Action calls compiled out, and LOG_UI enables every level.
	/// FORCE_DEBUG_FUNC appears only on Battle, Important and Error.
	/// </summary>
	public class Logger : Singleton<Logger> {
		//=====================================
		//デバッグログ表示レベル制御
		//=====================================
		public enum LogLevel {
			/// <summary>
			/// Severity rises with the value, from TRACE = 1 up to ERROR = 8; UiLog and Trace both
			/// use TRACE, and all three Action methods share ACTION_DEBUG.
			/// </summary>
			TRACE = 1,		// 開発中のログ
			DEBUG,			// 一時的にログ
			ACTION_DEBUG,	// アクション開始終了をログ
			INFO,			// 一般情報
			BATTLE_INFO,    // 戦闘の一般情報
			IMPORTANT,		// 重要なログ
			WARNING,		// 警告
			ERROR,			// エラー
		}
		/// <summary>
		/// Starts at BATTLE_INFO, the fifth level, between INFO and IMPORTANT.
		/// </summary>
		static private LogLevel s_displayFilter = LogLevel.BATTLE_INFO;

		// 表示色
		private static readonly Color COLOR_TRACE = new Color(179.0f / 255.0f, 179.0f / 255.0f, 179.0f / 255.0f);
		/// <summary>
		/// Channels are 0 to 1 floats made from 0 to 255 values, e.g. 204 / 255 = 0.8 here.
		/// </summary>
		private static readonly Color COLOR_DEBUG = new Color(204.0f / 255.0f, 204.0f / 255.0f, 204.0f / 255.0f);
		private static readonly Color COLOR_INFO = Color.white;
		private static readonly Color COLOR_IMPORTANT = new Color(1.0f, 235f / 255.0f, 4f / 255.0f);
		private static readonly Color COLOR_WARNING = new Color(1.0f, 155f / 255.0f, 4f / 255.0f);
		private static readonly Color COLOR_ERROR = new Color(1.0f, 102.0f / 255.0f, 102.0f / 255.0f);
		private static readonly Color COLOR_COMMAND_CS = new Color((float)0xcc / 0xff, 1f, (float)0x80 / 0xff);
		/// <summary>
		/// Both divisions here are integer divisions, exact only because each operand is 0x00 or
		/// 0xff, giving (0, 1, 1); the neighbouring lines cast to float first, since 0xb3 / 0xff in
		/// ints would give 0 instead of about 0.70.
		/// </summary>
		private static readonly Color COLOR_COMMAND_WAIT_IN = new Color(0x00 / 0xff, 0xff / 0xff, 0xff / 0xff);
		private static readonly Color COLOR_COMMAND_WAIT_OUT = new Color((float)0xb3 / 0xff, 0xff / 0xff, 0xff / 0xff);

		/// <summary>
		/// Filled by Start with the TextMeshProUGUI of each direct child, in hierarchy order; null
		/// before Start runs.
		/// </summary>
		private List<TextMeshProUGUI> _list;
		private int _rows;
		private TextMeshProUGUI _lastText;
		private string _lastStr;
		private int _lastCount;

		/// <summary>
		/// Iterating a Transform visits only its direct children, and a child without a
		/// TextMeshProUGUI makes the text assignment throw. Each text is cleared and renamed by
		/// position, so three children become Logger Text (0), (1) and (2).
		/// </summary>
		private void Start() {
			_list = new List<TextMeshProUGUI>();
			int index = 0;
			foreach(Transform t in transform) {
				var text = t.GetComponent<TextMeshProUGUI>();
				_list.Add(text);
				text.text = "";
				text.name = string.Format("Logger Text ({0})", index++);
			}
		}

		//デバッグログ用メッセージ
		struct Message {
			/// <summary>
			/// One queued entry: its severity, the finished text and the display color picked by
			/// the calling level method.
			/// </summary>
			public LogLevel level;
			public string message;
			public Color color;
		}

		//キューに入れる
		private static Queue<Message> _queue = new Queue<Message>();

		//出力
		private static void Output(LogLevel level, string str, Color color) {
			//キューに追加
			var msg = new Message {
				level = level,
				message = str,
				color = color,
			};
			// The queue is static, so entries accumulate even when no Logger instance exists, and
			// every call adds one entry whatever its level.
			_queue.Enqueue(msg);

			//Debug.Log用出力
			switch(level) {
				// Only WARNING and ERROR map to Unity's warning and error calls; IMPORTANT and
				// every lower level go out through Debug.Log.
				case LogLevel.WARNING:
					UnityEngine.Debug.LogWarning(str);
					break;
				case LogLevel.ERROR:
					UnityEngine.Debug.LogError(str);
					break;
				default:
					UnityEngine.Debug.Log(str);
					break;
			}
		}

		/// <summary>
		/// Parameters match Unity's Application.LogCallback shape. Newlines in the condition become
		/// spaces and those in the stack trace become '|', so a two-line trace A() and B() is
		/// queued as one line ending A()|B(). It is logged at ERROR, but in plain red rather than
		/// COLOR_ERROR.
		/// </summary>
		private static void StackTrace(string condition, string stackTrace, LogType type) {
			Output(LogLevel.ERROR, string.Format("[{0}] <Application {1}> {2} {3}",
				Time.frameCount, type,
				condition.Replace("\n", " "),
				stackTrace.Replace("\n", "|")),
				Color.red);
		}

		/// <summary>
		/// Queues a multi-line error as separate entries, then the original string whole, then one
		/// blank entry per piece of the split. Splitting on both '\n' and '\r' turns a CRLF break
		/// into an empty piece, so "a\r\nb" gives three pieces: it queues "a", "b" indented by
		/// eight spaces, the full string, and three blank entries.
		/// </summary>
		private static void SplitQueue(string str) {
			Message msg;
			var array = str.Split('\n', '\r');
			for(var i = 0; i < array.Length; ++i) {
				var s = array[i].Trim();
				// Empty or whitespace-only pieces are skipped, but the indent depends on the split
				// index rather than on how many lines were queued, so a string starting with a
				// newline has its first visible line indented too.
				if(!string.IsNullOrEmpty(s)) {
					msg = new Message {
						level = LogLevel.ERROR,
						message = (i == 0 ? "" : "        ") + s,
						color = COLOR_ERROR,
					};
					_queue.Enqueue(msg);
				}
			}

			msg = new Message {
				level = LogLevel.ERROR,
				message = str,
				color = COLOR_ERROR,
			};
			_queue.Enqueue(msg);

			msg = new Message {
				level = LogLevel.ERROR,
				message = string.Empty,
				color = COLOR_ERROR,
			};
			// Message is a struct, so enqueuing the same msg repeatedly stores independent copies.
			for(var i = 0; i < array.Length; ++i) {
				_queue.Enqueue(msg);
			}
		}

		//呼び出し元情報生成
		public static string MakeCallerInfo(string filePath = null, int? lineNumber = null, string methodName = null) {
			string callerInfo = string.Empty;
			if(filePath != null) {
				string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
				// The cut after the last backslash strips a Windows-style directory that Path
				// leaves intact where the separator is '/'; with no backslash, LastIndexOf gives
				// -1 and the whole name is kept.
				callerInfo = fileName.Substring(fileName.LastIndexOf('\\') + 1);
			}
			if(lineNumber != null) {
				callerInfo += "(" + lineNumber + ")";
			}
			if(methodName != null) {
				callerInfo += "." + methodName;
			}
			return callerInfo;
		}

		//メッセージ生成
		private static string MakeText(string level, string text, string filePath, int lineNumber, string methodName) {
			// With frame 120, tag INFO, caller Foo(42).Bar and text ready, the result is "[120]
			// <INFO> [Foo(42).Bar] ready". The line number arrives as an int, so it always
			// appears, as (0) when the caller passes 0.
			string callerInfo = MakeCallerInfo(filePath, lineNumber, methodName);
			return string.Format("[{0}] <{1}> [{2}] {3}",
				Time.frameCount,
				level,
				callerInfo,
				text);
		}

		//=====================================
		//UIログ
		//=====================================
		[Conditional("LOG_UI")]
		public static void UiLog(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			// The compiler fills filePath, lineNumber and methodName at the call site. The private
			// overload is chosen because the public one cannot take the trailing objects as string
			// and int. Unused null arguments are ignored by string.Format, and a placeholder of
			// {8} or higher throws FormatException, since only eight arguments exist.
			UiLog(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void UiLog(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			// Tagged UI in the text but queued with the TRACE level and color, the same as Trace.
			string text = MakeText("UI", string.Format(format, args),
				filePath, lineNumber, methodName);
			Output(LogLevel.TRACE, text, COLOR_TRACE);
		}

		//=====================================
		//TRACEログ
		//=====================================
		[Conditional("LOG_UI"), Conditional("LOG_TRACE")]
		public static void Trace(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			Trace(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void Trace(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			string text = MakeText("TRACE", string.Format(format, args),
				filePath, lineNumber, methodName);
			Output(LogLevel.TRACE, text, COLOR_TRACE);
		}

		//=====================================
		//DEBUGログ
		//=====================================
		[Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG")]
		public static void Debug(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			Debug(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void Debug(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			string text = MakeText("DEBUG", string.Format(format, args),
				filePath, lineNumber, methodName);
			Output(LogLevel.DEBUG, text, COLOR_DEBUG);
		}

		//=====================================
		//ACTIONログ
		//=====================================
		[Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION")]
		public static void Action(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			Action(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void Action(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			// 呼び出し元ファイルの名前
			string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
			// Same file-name trimming as MakeCallerInfo; lineNumber and methodName are ignored
			// here, and no frame count is added.
			fileName = fileName.Substring(fileName.LastIndexOf('\\') + 1);

			// Two passes: the first inserts the file name and the caller's format as plain text,
			// leaving the caller's placeholders intact, and the second fills them from args. With
			// file Unit, format "hp {0}" and arg 5, this gives ">---< [Unit] hp {0}" and then
			// ">---< [Unit] hp 5". Braces in the file name would be read as placeholders by the
			// second pass.
			var text = string.Format(string.Format(">---< [{0}] {1}", fileName, format), args);
			Output(LogLevel.ACTION_DEBUG, text, COLOR_COMMAND_CS);
		}

		//=====================================
		//ACTIONログ（開始）
		//=====================================
		[Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION")]
		public static void ActionIn(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			ActionIn(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void ActionIn(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			// 呼び出し元ファイルの名前
			string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
			fileName = fileName.Substring(fileName.LastIndexOf('\\') + 1);

			// The ">----" marker and cyan color pair with ActionOut's "----<"; Action's ">---<"
			// sits between them.
			var text = string.Format(string.Format(">---- [{0}] {1}", fileName, format), args);
			Output(LogLevel.ACTION_DEBUG, text, COLOR_COMMAND_WAIT_IN);
		}

		//=====================================
		//ACTIONログ（終了）
		//=====================================
		[Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION")]
		public static void ActionOut(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			ActionOut(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void ActionOut(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			// 呼び出し元ファイルの名前
			string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
			fileName = fileName.Substring(fileName.LastIndexOf('\\') + 1);

			var text = string.Format(string.Format("----< [{0}] {1}", fileName, format), args);
			Output(LogLevel.ACTION_DEBUG, text, COLOR_COMMAND_WAIT_OUT);
		}

		//=====================================
		//INFOログ
		//=====================================
		[Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO")]
		public static void Info(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			Info(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void Info(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			string text = MakeText("INFO", string.Format(format, args),
				filePath, lineNumber, methodName);
			Output(LogLevel.INFO, text, COLOR_INFO);
		}

		//=====================================
		//BATTLEログ（戦闘：特化型ログ）
		//=====================================
		[Conditional("FORCE_DEBUG_FUNC"), Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO"), Conditional("LOG_BATTLE")]
		public static void Battle(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			Battle(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void Battle(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			// Keeps the frame count but has no caller info, and uses the INFO color at the
			// BATTLE_INFO level.
			var text = string.Format("[{0}] <BATTLE> {1}", Time.frameCount, string.Format(format, args));
			Output(LogLevel.BATTLE_INFO, text, COLOR_INFO);
		}

		//=====================================
		//IMPORTANTログ
		//=====================================
		[Conditional("FORCE_DEBUG_FUNC"), Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO"), Conditional("LOG_BATTLE"), Conditional("LOG_IMPORTANT")]
		public static void Important(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			Important(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void Important(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			string text = MakeText("IMPORTANT", string.Format(format, args),
				filePath, lineNumber, methodName);
			Output(LogLevel.IMPORTANT, text, COLOR_IMPORTANT);
		}

		//=====================================
		//WARNINGログ
		//=====================================
		[Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO"), Conditional("LOG_BATTLE"), Conditional("LOG_IMPORTANT"), Conditional("LOG_WARNING")]
		public static void Warning(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			Warning(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void Warning(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			// The WARNING level routes this entry to Debug.LogWarning in Output, as ERROR routes
			// Error to Debug.LogError.
			string text = MakeText("WARNING", string.Format(format, args),
				filePath, lineNumber, methodName);
			Output(LogLevel.WARNING, text, COLOR_WARNING);
		}

		//=====================================
		//ERRORログ
		//=====================================
		[Conditional("FORCE_DEBUG_FUNC"), Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO"), Conditional("LOG_BATTLE"), Conditional("LOG_IMPORTANT"), Conditional("LOG_WARNING"), Conditional("LOG_ERROR")]
		public static void Error(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
			[CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "") {
			Error(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
		}

		// ログ表示
		private static void Error(string format, string filePath, int lineNumber, string methodName, params object[] args) {
			string text = MakeText("ERROR", string.Format(format, args),
				filePath, lineNumber, methodName);
			Output(LogLevel.ERROR, text, COLOR_ERROR);
		}

		/// <summary>
		/// When ASSERT_ENABLE is not defined where a call is compiled, the call is removed together
		/// with the evaluation of its arguments, so a condition with side effects runs only in
		/// builds that define it.
		/// </summary>
		[Conditional("ASSERT_ENABLE")]
		public static void Assert(bool condition, string message, UnityEngine.Object context) { }
		[Conditional("ASSERT_ENABLE")]
		public static void Assert(bool condition) { }
		[Conditional("ASSERT_ENABLE")]
		public static void Assert(bool condition, object message, UnityEngine.Object context) { }
		[Conditional("ASSERT_ENABLE")]
		public static void Assert(bool condition, string message) { }
		[Conditional("ASSERT_ENABLE")]
		public static void Assert(bool condition, object message) { }
		[Conditional("ASSERT_ENABLE")]
		public static void Assert(bool condition, UnityEngine.Object context) { }
		[Conditional("ASSERT_ENABLE")]
		public static void AssertFormat(bool condition, UnityEngine.Object context, string format, params object[] args) { }
		[Conditional("ASSERT_ENABLE")]
		public static void AssertFormat(bool condition, string format, params object[] args) { }
	}
}
