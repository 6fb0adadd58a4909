/*
 * Writes log lines to a UTF-8 file opened for appending, and reads the file back for its size, its
 * lines and its line count. open must succeed before put can write, because open creates the
 * writer. close drops the writer, and a new open can follow it.
 */
using System;
using System.IO;
using System.Text;

namespace Seal.Slogger
{
	/// <summary>
	/// Appends one line a message to a UTF-8 log file: time, level, class, member, line number and
	/// the message.
	/// </summary>
	public class SscLogFileAdapter : SscLogAdapter
	{
		protected StreamWriter Writer;
		protected Encoding Utf8Encoder;

		public SscLogFileAdapter(string filename) : base(filename)
		{
			Writer = null;
			Utf8Encoder = new UTF8Encoding(false);
			return;
		}

		public override bool open()
		{
			try
			{
				Writer = new StreamWriter(Filename, true, Utf8Encoder);
				Opened = true;
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
			}
			return Opened;
		}

		public override void close()
		{
			try
			{
				Writer?.Close();
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
			}
			Writer = null;
			Opened = false;
			return;
		}

		public override long getSize()
		{
			return File.Exists(Filename) ? new FileInfo(Filename).Length : 0;
		}

		public override int getLineCount()
		{
			return getLines().Length;
		}

		public override string[] getLines()
		{
			try
			{
				// FileShare.ReadWrite lets the file be read while this adapter's own writer still
				// holds it open.
				using (StreamReader reader = new StreamReader(new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Utf8Encoder))
				{
					// Blank lines are dropped, including the empty piece after the final newline.
					// A missing file lands in the catch and gives no lines, so getLineCount gives
					// 0.
					return reader.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
				}
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
				return new string[0];
			}
		}

		public override bool put(
			string msg,
			ELogLevel lebel = ELogLevel.LOGLEVEL_ALWAYS,
			[System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "",
			[System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
			[System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0
		)
		{
			// The level prints as its enum name, such as LOGLEVEL_TRACE. The tests expect the
			// class part to be the caller's file name without its extension, such as SealTests.
			string line = $"{DateTime.Now:yyyy/MM/dd HH:mm:ss.fff} {lebel} {getClassName(callerFilePath)}::{callerMemberName}({callerLineNumber}) {msg}";
			// release in finally pairs with wait, so it runs whether the write succeeds or throws.
			// A put before open throws on the null writer and returns false.
			wait(line);
			try
			{
				Writer.WriteLine(line);
				Writer.Flush();
				return true;
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
				return false;
			}
			finally
			{
				release();
			}
		}
	}
}
