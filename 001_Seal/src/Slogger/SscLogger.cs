/*
 * Filters messages by level and hands the kept ones to an adapter. The caller attributes on
 * traceLog and debugLog are passed on unchanged, so the log names the code that called them.
 */
using System.Runtime.CompilerServices;

namespace Seal.Slogger
{
	/// <summary>
	/// Writes through an adapter the messages whose level is not above the logger's own.
	/// </summary>
	public class SscLogger
	{
		private SscLogAdapter Adapter;
		private ELogLevel LogLevel;

		public SscLogger(SscLogAdapter adapter, ELogLevel level)
		{
			Adapter = adapter;
			LogLevel = level;
		}

		public bool traceLog(string msg, [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = 0)
		{
			return put(msg, ELogLevel.LOGLEVEL_TRACE, callerMemberName, callerFilePath, callerLineNumber);
		}

		public bool debugLog(string msg, [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = 0)
		{
			return put(msg, ELogLevel.LOGLEVEL_DEBUG, callerMemberName, callerFilePath, callerLineNumber);
		}

		private bool put(string msg, ELogLevel level, string callerMemberName, string callerFilePath, int callerLineNumber)
		{
			// Levels count up from ALWAYS at 0. A TRACE logger (1) passes TRACE and drops DEBUG
			// (2) with false, and the dropped message never reaches the adapter.
			if (LogLevel < level)
			{
				return false;
			}
			return Adapter.put(msg, level, callerMemberName, callerFilePath, callerLineNumber);
		}
	}
}
