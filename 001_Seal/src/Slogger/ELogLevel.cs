namespace Seal.Slogger
{
	/// <summary>
	/// Log levels in rising verbosity: a logger writes the levels up to its own.
	/// </summary>
	public enum ELogLevel
	{
		LOGLEVEL_ALWAYS = 0,
		LOGLEVEL_TRACE,
		LOGLEVEL_DEBUG,
	}
}
