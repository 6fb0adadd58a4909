namespace Seal.DesignPattern
{
	/// <summary>
	/// How a MessageWorker run ended.
	/// </summary>
	public enum EWorkerResult
	{
		SUCCESS,
		ABORTED,
		CANCELED,
		ERROR,
	}
}
