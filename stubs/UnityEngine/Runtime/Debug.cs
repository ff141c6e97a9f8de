// Stand-in for Unity's Debug and its logger (not Unity's code): messages go to the console's standard
// error (a player's log; standard output stays the host's) and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);
		void LogException(Exception exception, Object context);
	}

	public interface ILogger : ILogHandler
	{
		bool logEnabled { get; set; }
		LogType filterLogType { get; set; }
	}

	public class Logger : ILogger
	{
		public Logger(ILogHandler logHandler) { this.logHandler = logHandler; logEnabled = true; filterLogType = LogType.Log; }
		public ILogHandler logHandler { get; set; }
		public bool logEnabled { get; set; }
		public LogType filterLogType { get; set; }
		public bool IsLogTypeAllowed(LogType logType)
		{
			if (!logEnabled) return false;
			if (logType == LogType.Exception) return true;
			// With filterLogType set to Exception, every type gets through here; Unity's Logger
			// then allows only exceptions, because it compares logType <= filterLogType only when
			// the filter is not Exception.
			return filterLogType == LogType.Exception || logType <= filterLogType;
		}
		public void Log(object message) { Log(LogType.Log, message); }
		public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}", message); }
		public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args); }
		public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
	}

	class ConsoleLogHandler : ILogHandler
	{
		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			string msg = args == null || args.Length == 0 ? format : string.Format(format, args);
			Write(logType, msg, "");
		}
		public void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}
		internal static void Write(LogType type, string msg, string stack)
		{
			var line = (type == LogType.Log ? "" : "[" + type + "] ") + msg;
			Console.Error.WriteLine(line);
			if (type == LogType.Exception && stack.Length > 0) Console.Error.WriteLine(stack);
			Application.RaiseLog(msg, stack, type);
		}
	}

	public static class Debug
	{
		static readonly Logger s_Logger = new Logger(new ConsoleLogHandler());
		public static ILogger unityLogger { get { return s_Logger; } }
		public static ILogger logger { get { return s_Logger; } }

		public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
		/// <summary>
		/// The context object is dropped here and in the other overloads that take one; Unity's
		/// Editor console uses it to highlight the object.
		/// </summary>
		public static void Log(object message, Object context) { s_Logger.Log(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Log, null, format, args); }
		public static void LogFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Log, context, format, args); }
		public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { s_Logger.Log(LogType.Warning, message); }
		public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
		public static void LogError(object message, Object context) { s_Logger.Log(LogType.Error, message); }
		public static void LogException(Exception exception) { s_Logger.LogException(exception, null); }
		public static void LogException(Exception exception, Object context) { s_Logger.LogException(exception, context); }
		public static void LogAssertion(object message) { s_Logger.Log(LogType.Assert, message); }
		public static void Assert(bool condition) { if (!condition) s_Logger.Log(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) s_Logger.Log(LogType.Assert, message); }
		public static void Assert(bool condition, string message) { if (!condition) s_Logger.Log(LogType.Assert, message); }
	}
}
