/*
 * Limits the size of a log file by trimming its front before each write. put opens the log if it
 * is closed, and check_size compares the writer's position with MaxSize. put then writes through
 * the base class and closes the log again only if it opened it. When the position reaches MaxSize,
 * check_size closes the writer and copies everything after the cut point into a ".tmp" file. It
 * then swaps that file in for the log and reopens the writer for appending.
 */
using System;
using System.IO;

namespace Seal.Slogger
{
	public class SscLimitLogFileAdapter : SscLogFileAdapter
	{
		private long LimitSize;
		private long MaxSize;

		private int BufferSize = 8192;
		public SscLimitLogFileAdapter(string filename, long limit, long max):base(filename)
		{
			LimitSize = limit;
			MaxSize = max;
			return;
		}

		private bool check_size()
		{
			bool ret = true;

			if (Writer == null || Writer.BaseStream == null)
			{
				return false;
			}

			try
			{

				long pos = Writer.BaseStream.Position;
				if (MaxSize <= pos)
				{
					Writer.Close();
					Writer.Dispose();

					string new_filename = Filename + ".tmp";
					using (FileStream fs_dst = new FileStream(new_filename, FileMode.Create, FileAccess.ReadWrite))
					{
						using (FileStream fs_src = new FileStream(Filename, FileMode.Open, FileAccess.Read))
						{
							try
							{
								byte[] buffer = new byte[BufferSize];
								// The cut starts at byte LimitSize and moves just past the next
								// LF, so the kept file begins on a whole line. For example, with
								// LimitSize 1000 and an LF at byte 1004, copying starts at 1005.
								// LimitSize is therefore roughly the number of bytes dropped, not
								// the number kept.
								long offset = LimitSize;

								fs_src.Seek(offset, SeekOrigin.Begin);
								int read_size = fs_src.Read(buffer, 0, BufferSize);
								if (0 < read_size)
								{
									int i = 0;
									for (i = 0; i < BufferSize; i++)
									{
										if (buffer[i] == '\n')
										{
											offset++;
											break;
										}
										offset++;
									}
								}

								fs_src.Seek(offset, SeekOrigin.Begin);

								while (0 < (read_size = fs_src.Read(buffer, 0, BufferSize)))
								{
									fs_dst.Write(buffer, 0, read_size);
								}
							}
							catch (Exception e)
							{
								ErrorMessage = e.Message;
								ret = false;
							}
						}
					}
					// The original is replaced only after the copy succeeds; a failure here is
					// caught below and leaves Writer closed.
					if (ret)
					{
						File.Delete(Filename);
						File.Move(new_filename, Filename);
					}

					Writer = new StreamWriter(Filename, true, Utf8Encoder);
				}
			}
			catch(Exception e)
			{
				ErrorMessage = e.Message;
				ret = false;
			}
			return ret;
		}

		public override bool put(
			string msg,
			ELogLevel lebel = ELogLevel.LOGLEVEL_ALWAYS,
			[System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "",
			[System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
			[System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0
		)
		{
			bool ret = false;
			bool state_open = (Opened == false);
			try
			{
				if (state_open)
				{
					open();
				}
				check_size();
				ret = base.put(msg, lebel, callerMemberName, callerFilePath, callerLineNumber);
				return ret;
			}
			catch
			{
				ret = false;
				return ret;
			}
			finally
			{
				if (state_open)
				{
					close();
				}
			}


		}
	}
}
