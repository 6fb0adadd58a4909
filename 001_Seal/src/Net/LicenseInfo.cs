namespace Seal.Net
{
	public enum ERunType
	{
		RUNTYPE_NONE = 0,
	}

	/// <summary>
	/// The licence state that the settings follow. A new instance is the unlicensed state: no
	/// master, not enabled, no setting lock and the lowest run type.
	/// </summary>
	public class LicenseInfo
	{
		public bool Master { get; set; }
		public bool Enabled { get; set; }
		public bool SettingLock { get; set; }
		public ERunType RunType { get; set; }
	}
}
