/*
 * Models the global settings and their lock state. SecSettingLock records whether settings may be
 * locked, whether they are locked, and when they were last updated; GlobalSetting wraps it and
 * recreates a missing lock in Check. GlobalSettings keeps that data through SyncSettings, exposes
 * the effective Locked state and raises OnAfterWrite after each Write. Its UpdateLicenseSettings
 * applies license information and writes only when update_lockmode or update_setting_data reports
 * a change.
 */
using System;

using Sealed;
using Seal.DesignPattern;
using Seal.Net;
using Seal.Slogger;
using SsOutlook;
using SsSettings;

namespace SsAddin.Settings
{
    [Serializable()]
    public class SecSettingLock
    {
        public bool   Lockable   { get; set; } = false;
        public bool   Locked     { get; set; } = false;
        public DateTime LastUpdate { get; set; } = DateTime.MinValue;

        public SecSettingLock()
        {
        }
        /// <summary>
        /// A null src keeps the defaults: not lockable, unlocked, and DateTime.MinValue.
        /// </summary>
        public SecSettingLock(SecSettingLock src)
        {
            if (null != src)
            {
                Lockable   = src.Lockable;
                Locked     = src.Locked;
                LastUpdate = src.LastUpdate;
            }
        }
    }


    [Serializable()]
    public class GlobalSetting
    {
        public SecSettingLock SettingLock { get; set; } = null;

        public GlobalSetting()
        {
            SettingLock = new SecSettingLock();
        }
        /// <summary>
        /// With a null src, SettingLock keeps its null initializer, and Check creates it later.
        /// </summary>
        public GlobalSetting(GlobalSetting src)
        {
            if (null != src)
            {
                SettingLock = new SecSettingLock(src.SettingLock);
            }
        }

        /// <summary>
        /// Replaces a null SettingLock with a default one, so the result is true unless creating it
        /// threw.
        /// </summary>
        public bool Check()
        {
            bool result = true;
            try
            {
                if (null == SettingLock)
                {
                    SettingLock = new SecSettingLock();
                }
                result &= (null != SettingLock);
            }
            catch (Exception)
            {
                result = false;    // Some error exist.
            }

            return result;
        }
    }

    [Serializable()]
    public class GlobalSettings : SyncSettings<GlobalSetting>
    {
        /// <summary>
        /// Not serialized, and false until update_lockmode copies LicenseInfo.Master, so a freshly
        /// loaded instance counts as non-master.
        /// </summary>
        [NonSerialized()]
        private bool IsMaster;

        /// <summary>
        /// True only when the data and lock exist, this instance is not the master, and the lock is
        /// both Lockable and Locked; a master never sees itself as locked.
        /// </summary>
        public bool Locked
        {
            get
            {
                return (null != Data && null != Data.SettingLock && !IsMaster && Data.SettingLock.Lockable && Data.SettingLock.Locked);
            }
        }

        public event SettingEventHandler OnAfterWrite;

        public GlobalSettings(string filename) : base(filename)
        {
        }

        public override bool Check()
        {
            // The non-short-circuit & runs data.Check even when base.Check fails, so a missing
            // SettingLock is still recreated.
            return base.Check() & base.data.Check() ;
        }

        public override bool Write()
        {
            bool result = base.Write();

            // Handlers get a null message on success and ErrorMessage on failure.
            OnAfterWrite?.Invoke(this, new SettingEventArgs(result ? null : ErrorMessage, false));

            return result;
        }

        public bool UpdateLicenseSettings(LicenseInfo info)
        {
            bool result = true;
            // The single | makes both update methods run. Write happens only if either one changed
            // something, and the method returns true when there was nothing to write.
            if (this.update_lockmode(info) | this.update_setting_data(info))
            {
                result = Write();
            }
            return result;
        }

        private bool update_lockmode(LicenseInfo info)
        {
            bool update = false;

            try
            {
                this.IsMaster = info.Master;
                // A disabled license forces Lockable off. An enabled license takes Lockable from
                // info.SettingLock and reports a change only when the value differs.
                if (!info.Enabled)
                {
                    if ((null != Data) && (null != Data.SettingLock))
                    {
                        update = Data.SettingLock.Lockable;
                        Data.SettingLock.Lockable = false;
                    }
                }
                else
                {
                    if ((null != Data) && (null != Data.SettingLock))
                    {
                        update = !(Data.SettingLock.Lockable == info.SettingLock);
                        Data.SettingLock.Lockable = info.SettingLock;
                    }
                }
                // Locked is cleared whenever locking is no longer allowed. Example: Lockable true,
                // Locked true and a disabled license give Lockable false, then Locked false, with
                // update true.
                if ((null != Data) && (null != Data.SettingLock))
                {
                    if ((! Data.SettingLock.Lockable) && Data.SettingLock.Locked)
                    {
                        update = true;
                        Data.SettingLock.Locked = false;
                    }
                }
            }
            catch (Exception)
            { }

            // Any exception above is swallowed, so changes made before it stay in Data and the
            // return value reflects only the flags set up to that point.
            return update;
        }

        private bool update_setting_data(LicenseInfo info)
        {
            bool update = false;

            return update;
        }
    }
}
