/*
 * Holds the per-user settings, made of the address book options and the window state, and stores
 * them through SsSettings.SsSettings<LocalSetting>. Before each write, LocalSettings fills in
 * default address book columns when the list is empty, and after each write it raises
 * OnAfterWrite. UpdateLicenseSettings turns off the extend-template option for run types below 3
 * and saves only if that changed something.
 */
using System;

using Seal.DesignPattern;
using Seal.Net;
using Seal.Slogger;
using SsOutlook;
using SsSettings;

using SsAddin.Settings.Addrbook.Local;

namespace SsAddin.Settings
{
    [Serializable()]
    public class LocalSetting
    {
        public SecAddrbookOption    AddrbookOption    { get; set; }
        public SecAddressbookWindow AddressbookWindow { get; set; }

        public LocalSetting()
        {
            AddrbookOption    = new SecAddrbookOption();
            AddressbookWindow = new SecAddressbookWindow();
        }
        public LocalSetting(LocalSetting src) 
        {
            // With a null src both sections stay null, and Check later recreates only
            // AddrbookOption.
            if (null != src)
            {
                AddrbookOption    = new SecAddrbookOption(src.AddrbookOption);
                AddressbookWindow = new SecAddressbookWindow(src.AddressbookWindow);
            }
        }

        /// <summary>
        /// Only AddrbookOption is recreated here; a null AddressbookWindow passes unchanged.
        /// </summary>
        public bool Check()
        {
            bool result = true;
            try
            {
                if (null == AddrbookOption)
                {
                    AddrbookOption = new SecAddrbookOption();
                }
                result &= (null != AddrbookOption);
            }
            catch (Exception)
            {
                result = false;    // Some error exist.
            }

            return result;
        }
    }

    [Serializable()]
    public class LocalSettings : SsSettings.SsSettings<LocalSetting>
    {
        public event SettingEventHandler OnAfterWrite;

        public LocalSettings(string filename) : base(filename)
        {
        }

        public override bool Check()
        {
            // The single & runs data.Check even when base.Check fails.
            return base.Check() & base.data.Check();
        }

        /// <summary>
        /// Runs before the base class saves, after base.BeforeWrite, so no file is written with an
        /// empty column list. AddrbookOption must be non-null here, because it is read without a
        /// check.
        /// </summary>
        protected override void BeforeWrite()
        {
            base.BeforeWrite();
            if ((null == base.data.AddrbookOption.AddrbookColumns) || (0 == base.data.AddrbookOption.AddrbookColumns.Count))
            {
                base.data.AddrbookOption.SetDefaultAddrbookColumns();
            }
        }

        public override bool Write()
        {
            bool result = base.Write();

            OnAfterWrite?.Invoke(this, new SettingEventArgs(result ? null : ErrorMessage, false));

            return result;
        }

        public bool UpdateLicenseSettings(LicenseInfo info)
        {
            bool result = true;
            bool update = false;
            // When the run type's integer value is below 3 and the extend-template option is on,
            // the option is switched off and saved; otherwise nothing changes. Returns true when
            // no write was needed.
            if (3 > (int)info.RunType)
            {
                if (base.Data.AddrbookOption.UseExtendTemplate)
                {
                    base.Data.AddrbookOption.UseExtendTemplate = false;
                    update = true;
                }
            }
            if (update)
            {
                result = this.Write();
            }
            return result;
        }
    }
}
