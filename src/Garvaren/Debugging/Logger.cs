/*
 * Formats log messages at several levels, stamps most of them with the Unity frame count and the
 * calling file, line and member, queues each with a level and colour in one static queue, and
 * mirrors it to the Unity console at matching severity. Every public entry point takes up to eight
 * format arguments plus compiler-filled caller info and forwards to a private overload, which
 * builds the text and hands it to Output. Conditional attributes drop calls at compile time: each
 * LOG_ symbol keeps its own level and every level above it, Important is always kept, and
 * FORCE_DEBUG_FUNC keeps only Battle and Error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

using Garvaren.Core;

using TMPro;

using UnityEngine;

namespace Garvaren.Debugging
{
    /// <summary>
    /// Everything the log calls touch is static, so they work without an instance; only Start uses
    /// instance state.
    /// </summary>
    public class Logger : Singleton<Logger>
    {
        /// <summary>
        /// Numbered 1 to 8 in declared order, from TRACE up to ERROR; Output singles out only
        /// WARNING and ERROR, and every other level reaches the console through the plain log call.
        /// </summary>
        public enum LogLevel
        {
            TRACE = 1,
            DEBUG,
            ACTION_DEBUG,
            INFO,
            BATTLE_INFO,
            IMPORTANT,
            WARNING,
            ERROR
        }

        /// <summary>
        /// Shared by every log call; each message is appended in call order together with its level
        /// and colour.
        /// </summary>
        private static Queue<Message> _queue = new Queue<Message>();
        /// <summary>
        /// Colour components run from 0 to 1; the first six tint messages by level, and the last
        /// three tint the Action, ActionIn and ActionOut lines.
        /// </summary>
        readonly private static Color COLOR_TRACE = new(0.7019608f, 0.7019608f, 0.7019608f);
        readonly private static Color COLOR_DEBUG = new(0.8f, 0.8f, 0.8f);
        readonly private static Color COLOR_INFO = new(1f, 1f, 1f);
        readonly private static Color COLOR_IMPORTANT = new(1f, 0.92156863f, 0.015686275f);
        readonly private static Color COLOR_WARNING = new(1f, 0.60784316f, 0.015686275f);
        readonly private static Color COLOR_ERROR = new(1f, 0.4f, 0.4f);
        readonly private static Color COLOR_COMMAND_CS = new(0.8f, 1f, 0.5019608f);
        readonly private static Color COLOR_COMMAND_WAIT_IN = new(0f, 1f, 1f);
        readonly private static Color COLOR_COMMAND_WAIT_OUT = new(0.7019608f, 1f, 1f);

        private List<TextMeshProUGUI> _list;
        private int _rows;
        private TextMeshProUGUI _lastText;
        private string _lastStr;
        private int _lastCount;

#pragma warning disable IDE0051 // 使用されていないプライベート メンバーを削除


        /// <summary>
        /// A value type: Enqueue stores its own copy, so changing a local Message after enqueuing
        /// it does not alter entries already queued, which SplitQueue relies on when it reuses one
        /// local.
        /// </summary>
        private struct Message
        {
            public LogLevel level;
            public string message;
            public Color color;
        }

        private static LogLevel s_displayFilter = LogLevel.BATTLE_INFO;
        /// <summary>
        /// Expects every direct child of this object to carry a TextMeshProUGUI; each is collected
        /// in sibling order, cleared and renamed by index, so the third child becomes "Logger Text
        /// (2)".
        /// </summary>
        private void Start()
        {
            _list = new List<TextMeshProUGUI>();
            int count = 0;
            foreach (Transform child in transform)
            {
                var text = child.GetComponent<TextMeshProUGUI>();
                _list.Add(text);
                text.text = "";
                text.name = string.Format("Logger Text ({0})", count);
                count++;
            }
        }
        /// <summary>
        /// Every private formatter ends here: the message is queued first, then written to the
        /// Unity console, with WARNING going to LogWarning, ERROR to LogError and any other level
        /// to Log.
        /// </summary>
        private static void Output(LogLevel level, string str, Color color)
        {
            var tmpMessage = new Message();
            tmpMessage.level = level;
            tmpMessage.message = str;
            tmpMessage.color = color;
            _queue.Enqueue(tmpMessage);

            switch (level)
            {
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
        /// The signature matches Unity's Application.LogCallback. Newlines in the message become
        /// spaces and those in the stack trace become '|', so condition "boom" with trace
        /// "A()\nB()" at frame 120 gives "[120] &lt;Application Exception&gt; boom A()|B()".
        /// </summary>
        private static void StackTrace(string condition, string stackTrace, LogType type)
        {
            string str = string.Format("[{0}] <Application {1}> {2} {3}", Time.frameCount, type, condition.Replace("\n", " "), stackTrace.Replace("\n", "|"));

            Output(LogLevel.ERROR, str, Color.red);
        }
        /// <summary>
        /// Turns a multi-line text into ERROR entries: first each non-empty trimmed line, then the
        /// whole text once, then one empty entry per split element.
        /// </summary>
        private static void SplitQueue(string str)
        {
            Message message;
            // Splitting on '\n' and '\r' separately turns a "\r\n" pair into an empty element, so
            // "a\r\nb" yields ["a", "", "b"].
            string[] stringList = str.Split(new char[] { '\n', '\r' });

            for (int index = 0; index < stringList.Length; index++)
            {
                string str3 = stringList[index].Trim();
                if (!string.IsNullOrEmpty(str3))
                {
                    message = new Message();
                    message.level = LogLevel.ERROR;
                    // Indentation follows the split position, not whether an earlier line was
                    // queued: for "\nx" the only line entry is "x" preceded by eight spaces.
                    message.message = (index == 0 ? "" : "        ") + str3;
                    message.color = COLOR_ERROR;
                    _queue.Enqueue(message);
                }
            }
            {
                message = new Message();
                message.level = LogLevel.ERROR;
                message.message = str;
                message.color = COLOR_ERROR;
                _queue.Enqueue(message);
            }
            {
                // The count follows stringList.Length including empty elements, so "a\r\nb" adds
                // three blank entries after its two line entries and the full-text entry.
                message = new Message();
                message.level = LogLevel.ERROR;
                message.message = "";
                message.color = COLOR_ERROR;
                for (int i = 0; i < stringList.Length; i++)
                {
                    _queue.Enqueue(message);
                }
            }
        }

        /**
         * 呼び出し元からファイル名、行数、メソッド名を取得し'<ファイル名(行数)>.<メソッド名>'の形式で返却する
         * @return 呼び出し元のファイル名、行数、メソッド名
         */
        public static string MakeCallerInfo(string filePath = null, int? lineNumber = null, string methodName = null)
        {
            // Each part is added only when given; with no arguments the result is the empty
            // string.
            string result = string.Empty;
            if (filePath != null)
            {
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
                // Path treats '\' as a separator only on Windows, so elsewhere a caller path like
                // C:\src\Player.cs comes back as C:\src\Player; slicing after the last backslash
                // reduces it to Player either way, and a name without one is kept whole because
                // LastIndexOf gives -1 and the slice starts at 0.
                result = fileNameWithoutExtension[(fileNameWithoutExtension.LastIndexOf('\\') + 1)..];
            }
            if (lineNumber != null)
            {
                result += $"({lineNumber})";
            }
            if (methodName != null)
            {
                result += $"." + methodName;
            }
            return result;
        }

        /**
         * ログ出力用の文章を作成する
         * @param[in] level 呼び出し元から渡されるログレベル
         * @param[in] text ログの本文
         * @param[in] filePath ログを呼んでいるファイルのパス
         * @param[in] lineNumber ログを呼んでいるファイルの行数
         * @param[in] methodName ログを呼んでいるメソッド名
         */
        private static string MakeText(string level, string text, string filePath, int lineNumber, string methodName)
        {
            string info = MakeCallerInfo(filePath, lineNumber, methodName);
            return $"[{Time.frameCount}] <{level}> [{info}] {text}";
        }

        /// <summary>
        /// Public entry points take eight optional object slots instead of params because the
        /// Caller* parameters, filled in by the compiler at each call site, must follow them;
        /// unused slots stay null and string.Format ignores extra arguments. When none of the
        /// listed symbols is defined, the compiler removes the call and its argument expressions
        /// are not evaluated.
        /// </summary>
        [Conditional("LOG_UI")]
        public static void UiLog(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            // No object-to-string conversion exists for the filePath slot of the public form, so
            // this resolves to the private params overload rather than calling itself.
            UiLog(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void UiLog(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            // UI messages carry their own label but share the TRACE level and colour.
            string str = MakeText("UI", string.Format(format, args), filePath, lineNumber, methodName);
            Output(LogLevel.TRACE, str, COLOR_TRACE);
        }

        /// <summary>
        /// Kept only by LOG_UI or LOG_TRACE.
        /// </summary>
        [Conditional("LOG_UI"), Conditional("LOG_TRACE")]
        public static void Trace(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Trace(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void Trace(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            string str = MakeText("TRACE", string.Format(format, args), filePath, lineNumber, methodName);
            Output(LogLevel.TRACE, str, COLOR_TRACE);
        }

        [Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG")]
        public static void Debug(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Debug(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void Debug(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            string str = MakeText("DEBUG", string.Format(format, args), filePath, lineNumber, methodName);
            Output(LogLevel.DEBUG, str, COLOR_DEBUG);
        }
        /// <summary>
        /// Action lines skip MakeText: they carry no frame count, line or member, only the file
        /// name after a "&gt;---&lt;" marker.
        /// </summary>
        [Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION")]
        public static void Action(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Action(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void Action(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            // Same backslash handling as MakeCallerInfo.
            string addChar = Path.GetFileNameWithoutExtension(filePath);
            addChar = addChar[(addChar.LastIndexOf('\\') + 1)..];
            // Two passes: the first inserts the file name and the caller's format as plain values,
            // the second fills the caller's placeholders, so Action("hit {0}", 3) from Enemy.cs
            // gives ">---< [Enemy] hit 3".
            string str = string.Format(string.Format(">---< [{0}] {1}", addChar, format), args);
            Output(LogLevel.ACTION_DEBUG, str, COLOR_COMMAND_CS);
        }
        /// <summary>
        /// Same as Action but prefixed "&gt;----" with its own colour; ActionOut below uses
        /// "----&lt;", so paired entry and exit lines can be told apart in the queue.
        /// </summary>
        [Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION")]
        public static void ActionIn(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            ActionIn(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void ActionIn(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            string addChar = Path.GetFileNameWithoutExtension(filePath);
            addChar = addChar[(addChar.LastIndexOf('\\') + 1)..];
            string str = string.Format(string.Format(">---- [{0}] {1}", addChar, format), args);
            Output(LogLevel.ACTION_DEBUG, str, COLOR_COMMAND_WAIT_IN);
        }
        [Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION")]
        public static void ActionOut(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            ActionOut(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void ActionOut(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            string addChar = Path.GetFileNameWithoutExtension(filePath);
            addChar = addChar[(addChar.LastIndexOf('\\') + 1)..];
            string str = string.Format(string.Format("----< [{0}] {1}", addChar, format), args);
            Output(LogLevel.ACTION_DEBUG, str, COLOR_COMMAND_WAIT_OUT);
        }
        [Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO")]
        public static void Info(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Info(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void Info(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            string str = MakeText("INFO", string.Format(format, args), filePath, lineNumber, methodName);
            Output(LogLevel.INFO, str, COLOR_INFO);
        }
        /// <summary>
        /// Besides the shared LOG_ symbols, FORCE_DEBUG_FUNC also keeps Battle calls.
        /// </summary>
        [Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO"), Conditional("LOG_BATTLE"), Conditional("FORCE_DEBUG_FUNC")]
        public static void Battle(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Battle(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void Battle(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            // Battle text has a frame count but no caller info, and is queued at BATTLE_INFO with
            // the INFO colour.
            string str = $"[{Time.frameCount}] <BATTLE> {string.Format(format, args)}";
            Output(LogLevel.BATTLE_INFO, str, COLOR_INFO);
        }
        /// <summary>
        /// No Conditional attribute, so Important calls remain in every build whatever symbols are
        /// defined.
        /// </summary>
        public static void Important(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Important(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void Important(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            string str = MakeText("IMPORTANT", string.Format(format, args), filePath, lineNumber, methodName);
            Output(LogLevel.IMPORTANT, str, COLOR_IMPORTANT);
        }
        /// <summary>
        /// LOG_IMPORTANT keeps Warning and Error, while Important itself needs no symbol.
        /// </summary>
        [Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO"), Conditional("LOG_BATTLE"), Conditional("LOG_IMPORTANT"), Conditional("LOG_WARNING")]
        public static void Warning(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Warning(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void Warning(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            string str = MakeText("WARNING", string.Format(format, args), filePath, lineNumber, methodName);
            Output(LogLevel.WARNING, str, COLOR_WARNING);
        }

        /// <summary>
        /// Kept by any LOG_ symbol or FORCE_DEBUG_FUNC, so errors survive whichever level a build
        /// enables.
        /// </summary>
        [Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO"), Conditional("LOG_BATTLE"), Conditional("LOG_IMPORTANT"), Conditional("LOG_WARNING"), Conditional("LOG_ERROR"), Conditional("FORCE_DEBUG_FUNC")]
        public static void Error(string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Error(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }
        private static void Error(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            string str = MakeText("ERROR", string.Format(format, args), filePath, lineNumber, methodName);
            Output(LogLevel.ERROR, str, COLOR_ERROR);
        }

        /// <summary>
        /// Kept by LOG_UI through LOG_INFO only; when the call is removed, the condition expression
        /// is not evaluated either.
        /// </summary>
        [Conditional("LOG_UI"), Conditional("LOG_TRACE"), Conditional("LOG_DEBUG"), Conditional("LOG_ACTION"), Conditional("LOG_INFO")]
        public static void Condition(bool condition, string format = "", object arg0 = null, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null, object arg7 = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            if (condition)
            {
                // A true condition logs exactly as Info, labelled INFO; a false one logs nothing.
                Info(format, filePath, lineNumber, methodName, arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
            }
        }
        private static void Condition(string format, string filePath, int lineNumber, string methodName, params object[] args)
        {
            string str = MakeText("INFO", string.Format(format, args), filePath, lineNumber, methodName);
            Output(LogLevel.INFO, str, COLOR_INFO);
        }

        [Conditional("ASSERT_ENABLE")]
        public static void Assert(bool condition, string message, UnityEngine.Object context)
        {
        }

        [Conditional("ASSERT_ENABLE")]
        public static void Assert(bool condition)
        {
        }

        [Conditional("ASSERT_ENABLE")]
        public static void Assert(bool condition, object message, UnityEngine.Object context)
        {
        }

        [Conditional("ASSERT_ENABLE")]
        public static void Assert(bool condition, string message)
        {
        }

        [Conditional("ASSERT_ENABLE")]
        public static void Assert(bool condition, object message)
        {
        }

        [Conditional("ASSERT_ENABLE")]
        public static void Assert(bool condition, UnityEngine.Object context)
        {
        }
        [Conditional("ASSERT_ENABLE")]
        public static void AssertFormat(bool condition, UnityEngine.Object context, string format, params object[] args)
        {
        }

        [Conditional("ASSERT_ENABLE")]
        public static void AssertFormat(bool condition, string format, params object[] args)
        {
        }
#pragma warning restore IDE0051 // 使用されていないプライベート メンバーを削除

    }
}
