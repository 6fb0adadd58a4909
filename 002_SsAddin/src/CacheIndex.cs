/*
 * Defines the record stored in an index file, which pairs a property index with a record number.
 * It also defines an index-file class that binds these records to a file name through
 * SerializeFile.
 */
using System;
using System.Runtime.InteropServices;

using Seal.Collection;

namespace SsAddin {
    /// <summary> インデックスファイルの１レコード </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4),Serializable]
    public class CacheIndexRecord {
        public int PropertyIndex {      // AbPropertyIndexValue.Index
            get; set;
        }

        public int RecordNo {           // レコード番号
            get; set;
        }

        /// <summary>
        /// Both values are stored exactly as given, with no range check.
        /// </summary>
        public CacheIndexRecord(int propIndex, int recNo) {
            PropertyIndex    = propIndex;
            RecordNo         = recNo;
        }
    }

    /// <summary> インデックスファイルのEntityクラス </summary>
    public class CacheIndex : SerializeFile<CacheIndexRecord> {
        public CacheIndex(string filename) : base(filename) {}
    }
}
