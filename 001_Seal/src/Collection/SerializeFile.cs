/*
 * Writes a whole List<T> to one file with BinaryFormatter and reads it back; both calls use the
 * file name given at construction.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Seal.Collection
{
	/// <summary>
	/// A file of serializable records, written and read as a whole.
	/// </summary>
	public class SerializeFile<T>
	{
		protected string Filename;

		public SerializeFile(string filename)
		{
			Filename = filename;
		}

		public void Write(List<T> records)
		{
			// FileMode.Create truncates an existing file, so each Write replaces the whole list.
			using (FileStream fs = new FileStream(Filename, FileMode.Create, FileAccess.Write))
			{
				new BinaryFormatter().Serialize(fs, records);
			}
		}

		public List<T> Read()
		{
			using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read))
			{
				return (List<T>)new BinaryFormatter().Deserialize(fs);
			}
		}
	}
}
