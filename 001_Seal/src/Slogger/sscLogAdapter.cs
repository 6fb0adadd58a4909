/*
 * Abstract base for log adapters. It holds the file name, an open flag and a mutex that serialises
 * access, and it declares the open, close, size, line and put operations that subclasses provide.
 * wait blocks on the mutex and, once the mutex is held, raises OnLockedFile with the message.
 * release must follow on the same thread, because a Mutex belongs to the thread that acquired it.
 * tail_lines takes the same mutex, opens a separate read stream, finds where the last lines begin
 * with search_offset and decodes that range with read_lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;

namespace Seal.Slogger
{
	public abstract class SscLogAdapter
	{
		public string ErrorMessage { get; protected set; }	
		public delegate void OnLockedFileHandler(object sender, LogPutEventArgs e);
		protected event OnLockedFileHandler OnLockedFile;
		protected string Filename;
		protected bool Opened;
		/// <summary>
		/// The mutex is unnamed, so it only serialises callers within this process.
		/// </summary>
		protected Mutex Locker;

		public SscLogAdapter(string filename)
		{
			Opened = false;
			Filename = filename;
			Locker = new Mutex();
			return;
		}

		~SscLogAdapter()
		{
			if (Opened)
			{
				close();
			}
			return;
		}

		public static string getClassName(string path)
		{
			return (Path.GetFileNameWithoutExtension(path));
		}
		public abstract bool open();
		public abstract void close();
		public abstract long getSize();
		public abstract int getLineCount();
		public abstract string[] getLines();
		public abstract bool put(
			string msg,
			ELogLevel lebel = ELogLevel.LOGLEVEL_ALWAYS,
			[System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "",
			[System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
			[System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0
		);

		protected bool wait(string msg)
		{
			bool ret = Locker.WaitOne();
			if (ret)
			{
				// The handler is copied to a local so that, if another thread removes it between
				// the null check and the call, no NullReferenceException follows.
				OnLockedFileHandler onLostFile = OnLockedFile;
				if (onLostFile != null)
				{
					onLostFile(this, new LogPutEventArgs(msg));
				}
			}
			return ret;
		}

		protected void release()
		{
			Locker.ReleaseMutex();
			return;
		}

		public bool opened()
		{
			return Opened;
		}

		/// <summary>
		/// Reads the last lines lines ending at offset (negative means end of file) into
		/// cache and returns their start in top_offset; opens and closes the log itself when it was
		/// not open.
		/// </summary>
		public virtual bool tail_lines(int lines, List<string> cache, long offset, ref long top_offset)
		{
			bool ret = false;
			bool state_open = false;

			if (Opened == false)
			{
				state_open = true;
				if (open() == false)
				{
					return ret;
				}
			}

			try
			{
				if (Locker.WaitOne() != false)
				{
					try
					{
						// FileShare.ReadWrite lets this read succeed while a writer still has the
						// log open.
						using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						{

							//get default offset as current
							if (offset < 0)
							{
								offset = fs.Length;
							}

							//pre-fetch position
							long start_offset = search_offset(fs, lines, offset);

							//read data
							if (0 <= start_offset)
							{
								ret = read_lines(fs, start_offset, offset, cache);
								if (ret)
								{
									top_offset = start_offset;
								}
							}
							return ret;
						}
					}
					catch (Exception e)
					{
						ret = false;
						ErrorMessage = e.Message;
						return ret;
					}
					finally
					{
						release();
					}
				}
			}
			finally
			{
				if (state_open)
				{
					close();
				}
			}

			return ret;
		}

		/// <summary>
		/// Scans backward in 8192-byte blocks counting LF bytes, except one that ends the range;
		/// returns the byte after the lines-th LF from the end, 0 if fewer are found, or -1 on an
		/// error or an empty range.
		/// </summary>
		private long search_offset(FileStream fs, int lines, long offset)
		{
			int start_pos = 0;
			byte[] buffer = new byte[8192];
			int count = 0;
			long loop = (offset + 8192 - 1) / 8192;
			long pos = -1;
			long new_offset = -1;
			try
			{

				for (int i = 0; i < loop && count < lines; i++)
				{
					int read_size = 8192;
					pos = offset - 8192 * (i + 1);
					if (pos == offset)
					{
						return -1;
					}
					if (pos < 0)
					{
						pos = 0;
						read_size = (int)(offset % 8192);
					}
					fs.Seek(pos, SeekOrigin.Begin);
					fs.Read(buffer, 0, read_size);

					for (int j = read_size - 1; 0 <= j; j--)
					{
						if (buffer[j] == 0x0a && pos + j != offset - 1)
						{
							if (++count == lines)
							{
								start_pos = j + 1;
								break;
							}
						}
					}
					if (0 < start_pos)
					{
						break;
					}
				}
				if (0 < start_pos)
				{
					new_offset = pos + start_pos;
				}
				else if (pos == 0)
				{
					new_offset = 0;
				}
			}
			catch (Exception e)
			{
				new_offset = -1;
				ErrorMessage = e.Message;
			}

			return new_offset;

		}
		private bool read_lines(FileStream fs, long start_offset, long end_offset, List<string> cache)
		{
			int size = (int)(end_offset - start_offset);
			bool ret = (0 < size);
			if (ret != true)
			{
				return ret;
			}

			try
			{

				byte[] buffer = new byte[size];
				fs.Seek(start_offset, SeekOrigin.Begin);
				fs.Read(buffer, 0, size);
				// The start lies just after an LF byte, which UTF-8 never uses inside a multi-byte
				// character, so decoding begins on a character boundary.
				string str = System.Text.Encoding.UTF8.GetString(buffer);
				if (cache != null)
				{
					// Empty entries are kept, so a range that ends in a newline adds a trailing
					// empty string. For example, "a\r\nb\r\n" with a CRLF newline yields a, b and
					// an empty string. A null cache stores nothing, yet the result is still true.
					cache.AddRange(str.Split(new string[] { Environment.NewLine }, StringSplitOptions.None));
				}
			}
			catch (Exception e)
			{
				ret = false;
				ErrorMessage = e.Message;
			}
			return ret;
		}
	}
}
