/*
 * Carries the message text that is handed to OnLockedFile handlers.
 */
using System;

namespace Seal.Slogger
{
	public class LogPutEventArgs : EventArgs
	{
		public string Message { get; protected set; }

		public LogPutEventArgs(string msg)
		{
			this.Message = msg;
		}
	}

}
