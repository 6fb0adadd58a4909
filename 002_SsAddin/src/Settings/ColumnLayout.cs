/*
 * Describes one address book column: whether it is shown, its base title, and a translated title
 * used for display. Only Enabled and BaseTitle go into XML, because LanguageTitle carries
 * XmlIgnore.
 */
using System;
using System.Xml.Serialization;

namespace SsAddin.Settings
{
    [Serializable()]
    public class ColumnLayout
    {
        public ColumnLayout()
        {
        }

        public ColumnLayout(bool enabled, string title, string langTitle, int width = 20)
        {
            Enabled = enabled;
            BaseTitle = title;
            LanguageTitle = langTitle;
        }

        /// <summary>
        /// A null src leaves Enabled false and both titles null.
        /// </summary>
        public ColumnLayout(ColumnLayout src)
        {
            if (src != null)
            {
                Enabled = src.Enabled;
                BaseTitle = src.BaseTitle;
                LanguageTitle = src.LanguageTitle;
            }
        }

        public bool Enabled { get; set; }

        public string BaseTitle { get; set; }

        /// <summary>
        /// Not serialized, so after a load this is null until code sets it, and ToString then falls
        /// back to BaseTitle.
        /// </summary>
        [XmlIgnore]
        public string LanguageTitle { get; set; }

        /// <summary>
        /// Returns LanguageTitle when it is non-empty, otherwise BaseTitle, otherwise "". For
        /// example, BaseTitle "Name" with an empty LanguageTitle displays "Name".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(LanguageTitle))
            {
                return (BaseTitle == null) ? "" : BaseTitle;
            }
            else
            {
                return LanguageTitle;
            }
        }
    }
}
