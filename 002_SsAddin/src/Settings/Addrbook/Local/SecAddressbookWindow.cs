/*
 * Stores the address book window state saved with the local settings: folder history entries and
 * the last folder as byte arrays, plus the vertical splitter position. The copy constructor builds
 * a new history list and a separate copy of the last-folder bytes.
 */
using System;
using System.Collections.Generic;

namespace SsAddin.Settings.Addrbook.Local
{
    [Serializable()]
    public class SecAddressbookWindow
    {
        public List<byte[]> History        { get; set; } = new List<byte[]>();
        public int          VSplitterDistance { get; set; } = -1;
        public byte[]       LastFolder     { get; set; } = new byte[0];

        public SecAddressbookWindow()
        {
        }
        /// <summary>
        /// src must not be null, because its properties are read without a check.
        /// </summary>
        public SecAddressbookWindow(SecAddressbookWindow src)
        {
            this.VSplitterDistance = src.VSplitterDistance;
            if (null != src.History)
            {
                // The list is new, but the byte arrays in it are the same objects as in src, so
                // changing an entry's bytes affects both instances.
                this.History = new List<byte[]>(src.History);
            }
            else
            {
                // A null history stays null here, while a null LastFolder becomes an empty array.
                this.History = null;
            }
            
            if (null != src.LastFolder)
            {
                this.LastFolder = new byte[src.LastFolder.Length];
                // LastFolder gets its own copy of the bytes, unlike the history entries.
                System.Buffer.BlockCopy(src.LastFolder, 0, this.LastFolder, 0, src.LastFolder.Length);
            }
            else
            {
                this.LastFolder = new byte[0];
            }
        }
    }
}
