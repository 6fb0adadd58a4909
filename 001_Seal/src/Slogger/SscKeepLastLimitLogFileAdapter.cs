/*
 * Keeps the most recent non-empty log message in a side file named after the log with ".last"
 * appended. The base class raises OnLockedFile with each message once its lock is taken, and
 * onLockedFile rewrites both the side file and the cached LastLine. lastLine reads the side file's
 * first line only while the cache is empty.
 */
using System;
using System.IO;

namespace Seal.Slogger
{
	public class SscKeepLastLimitLogFileAdapter : SscLimitLogFileAdapter
	{
		private string KeepFileName;
		private string LastLine;

		public SscKeepLastLimitLogFileAdapter(string filename, long limit, long max) : base(filename, limit, max)
		{
			KeepFileName = filename + ".last";
			LastLine = null;
			this.OnLockedFile += onLockedFile;
		}

		public string lastLine()
		{
			if (LastLine == null)
			{
				LastLine = readLastLine();
			}
			return LastLine;
		}

		private string readLastLine()
		{
			string ret = null;
			try
			{
				if (File.Exists(KeepFileName))
				{
					using (StreamReader sr = new StreamReader(KeepFileName))
					{
						ret = sr.ReadLine();
						sr.Close();
					}
				}
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
			}
			return ret;
		}

		private void onLockedFile(Object sender, LogPutEventArgs e)
		{
			try
			{
				string Line = e.Message;
				if (string.IsNullOrEmpty(Line) != true)
				{
					writeLastLine(Line);
					LastLine = Line;
				}
			}
			catch (Exception ex)
			{
				ErrorMessage = ex.Message;
			}
			return;
		}

		private void writeLastLine(string line)
		{
			// Append is false, so the side file is truncated and holds only the latest line.
			using (StreamWriter sw = new StreamWriter(KeepFileName,false))
			{
				try
				{
					sw.WriteLine(line);
					sw.Close();
					return;
				}
				catch (Exception e)
				{
					ErrorMessage = e.Message;
					return;
				}
			}
		}
	}
}
