// Stand-in for UnityEngine.Debug (the Unity engine is not available here): lines go to Engine.LogWriter;
// errors and exceptions are also kept in Engine.Errors.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_Lock = new object();

		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception);
		}

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (s_Lock)
			{
				if (type == LogType.Error || type == LogType.Exception)
				{
					Engine.Errors.Add(text);
				}
				if (Engine.LogWriter != null)
				{
					Engine.LogWriter.WriteLine("[" + type + "] " + text);
				}
			}
		}
	}
}
