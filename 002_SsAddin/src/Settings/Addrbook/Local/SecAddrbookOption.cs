/*
 * Holds the address book options saved with the local settings: the extend-template switch, the
 * column layout, whether to expand the previous folder, and three display colors wrapped in
 * SerializableColor. The copy constructor copies each column and color into new objects.
 * SetDefaultAddrbookColumns resets the columns to copies of BizLogic.AddrbookColumnsOriginal, and
 * LocalSettings calls it before writing when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

using SsSettings;

namespace SsAddin.Settings.Addrbook.Local
{
    [Serializable()]
    public class SecAddrbookOption
    {
        public bool                       UseExtendTemplate { get; set; }
        public List<ColumnLayout>         AddrbookColumns   { get; set; } = new List<ColumnLayout>();
        public bool                       ExpandPreviousFolder { get; set; } = true;

        public SerializableColor          AddrbookDistList     { get; set; }
        public SerializableColor          AddrbookFax          { get; set; }
        public SerializableColor          AddrbookOverCache    { get; set; }

        /// <summary>
        /// The columns stay empty here; they get default entries only through
        /// SetDefaultAddrbookColumns.
        /// </summary>
        public SecAddrbookOption()
        {
            UseExtendTemplate = false;
            ExpandPreviousFolder = true;
            AddrbookDistList = new SerializableColor(Color.Firebrick);
            AddrbookFax      = new SerializableColor(Color.DodgerBlue);
            AddrbookOverCache = new SerializableColor(Color.YellowGreen);
        }

        /// <summary>
        /// With a null src nothing is copied, so the flags keep their initializer values and the
        /// three colors stay null. When src is given, its three colors must be non-null, because
        /// their Value is read directly.
        /// </summary>
        public SecAddrbookOption(SecAddrbookOption src)
        {
            if (null != src)
            {
                UseExtendTemplate = src.UseExtendTemplate;
                ExpandPreviousFolder = src.ExpandPreviousFolder;

                AddrbookColumns.Clear();
                // A null column list on the source falls back to the built-in defaults. Each
                // column is copied, so later edits reach neither the source nor the defaults.
                List<ColumnLayout> columns = src.AddrbookColumns ?? BizLogic.AddrbookColumnsOriginal;
                foreach (ColumnLayout column in columns)
                {
                    ColumnLayout copy = new ColumnLayout(column);
                    AddrbookColumns.Add(copy);
                }

                AddrbookDistList  = new SerializableColor(src.AddrbookDistList.Value);
                AddrbookFax       = new SerializableColor(src.AddrbookFax.Value);
                AddrbookOverCache = new SerializableColor(src.AddrbookOverCache.Value);
            }
        }

        public void SetDefaultAddrbookColumns()
        {
            // A new list replaces the old one instead of clearing it, so a list still held
            // elsewhere is left unchanged.
            this.AddrbookColumns = new List<ColumnLayout>();
            foreach (ColumnLayout column in BizLogic.AddrbookColumnsOriginal)
            {
                var item = new ColumnLayout(column);
                AddrbookColumns.Add(item);
            }
        }
    }
}
